using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.Buttons;
using AlleRix.Helpers;
using AlleRix.Models;
using AlleRix.Networking;
using AlleRix.Resources.Languages;
using AlleRix.Services;
using AlleRix.ViewModels;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using AlleRix.Views.Account;
using AlleRix.Views.Transfer;
using AlleRix.Views.Payment;
using iOS = Microsoft.Maui.Controls.PlatformConfiguration.iOS;
using iOSPage = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;

namespace AlleRix.Views.Account
{
    public partial class LoginPage : ContentPage
    {
        #region Declaration

        private LoginViewModel vm;
        private List<Models.EncryptedUserProfile> encryptedUserProfileArray;
        private EncryptedUserProfile EncryptedUserProfile;
        private bool IsBioLogin;

        private Grid loginGrid;
        private ContentView webLoginIconView;
        private Label webLoginIcon;
        private Entry entryWebLogin;
        private WebLoginValidatorBehavior webLoginValidator;
        private Label lblUsernameMsg;
        private ContentView passIconView;
        private Label passwordSuccessErrorIcon;
        private Entry entryPassword;
        private RequiredValidationBehavior requiredPassValidator;
        private Label lblPassMsg;
        private Button btnAuthenticate;
        private ActivityIndicator InnerActivityIndicator;
        private ContentView actionsView;
        private StackLayout actionsStack;
        private Button btnForgotPassword;
        private Label lblTerms;
        private Label lblTermsIcon;
        private SfBusyIndicator busyIndicator;

        #endregion

        #region Constructor

        public LoginPage()
        {
            InitializeComponent();
            actionsView.IsVisible = false;
            NavigationPage.SetHasNavigationBar(this, false);
            iOSPage.SetUseSafeArea(On<iOS>(), true);
            BackgroundColor = Colors.White;
        }

        #endregion

        #region Layout

        private void InitializeComponent()
        {
            Shell.SetNavBarIsVisible(this, false);
            SetValue(iOSPage.UseSafeAreaProperty, true);
            Background = Brush.White;

            webLoginValidator = new WebLoginValidatorBehavior();
            requiredPassValidator = new RequiredValidationBehavior();

            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(300) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var logoStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(logoStack, 0);
            logoStack.Children.Add(new Image { Style = GetStaticResource<Style>("ImageLogoStyle") });
            rootGrid.Children.Add(logoStack);

            loginGrid = new Grid
            {
                Margin = new Thickness(30, 0, 30, 0),
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            Grid.SetRow(loginGrid, 1);
            loginGrid.RowDefinitions.Add(new RowDefinition());
            loginGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            loginGrid.RowDefinitions.Add(new RowDefinition());
            loginGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            loginGrid.RowDefinitions.Add(new RowDefinition());
            loginGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            loginGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            loginGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            webLoginIcon = new Label { FontFamily = "FontAwesome", Text = "\uF007" };
            webLoginIcon.SetBinding(VisualElement.StyleProperty,
                new Binding("IsValid", converter: GetStaticResource<IValueConverter>("boolToStyleIcon"), source: webLoginValidator));
            webLoginIconView = new ContentView { Content = webLoginIcon };
            Grid.SetRow(webLoginIconView, 0);
            Grid.SetColumn(webLoginIconView, 1);
            loginGrid.Children.Add(webLoginIconView);

            var webLoginStack = new VerticalStackLayout
            {
                HeightRequest = 45,
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            Grid.SetRow(webLoginStack, 0);
            Grid.SetColumn(webLoginStack, 2);
            entryWebLogin = new Entry
            {
                Keyboard = Keyboard.Text,
                AutomationId = "Login",
                PlaceholderColor = GetStaticResource<Color>("SecondaryThemeLight"),
                Placeholder = AppResources.EmailText
            };
            entryWebLogin.Behaviors.Add(webLoginValidator);
            webLoginStack.Children.Add(entryWebLogin);
            webLoginStack.Children.Add(new StackLayout
            {
                BackgroundColor = GetStaticResource<Color>("SecondaryThemeLight"),
                HeightRequest = 1
            });
            loginGrid.Children.Add(webLoginStack);

            lblUsernameMsg = new Label();
            Grid.SetRow(lblUsernameMsg, 1);
            Grid.SetColumn(lblUsernameMsg, 2);
            lblUsernameMsg.SetBinding(VisualElement.StyleProperty,
                new Binding("IsValid", converter: GetStaticResource<IValueConverter>("boolToStyleWebLogin"), source: webLoginValidator));
            loginGrid.Children.Add(lblUsernameMsg);

            passwordSuccessErrorIcon = new Label { FontFamily = "FontAwesome", Text = "\uF023" };
            passwordSuccessErrorIcon.SetBinding(VisualElement.StyleProperty,
                new Binding("IsValid", converter: GetStaticResource<IValueConverter>("boolToStyleIcon"), source: requiredPassValidator));
            passIconView = new ContentView { Content = passwordSuccessErrorIcon };
            Grid.SetRow(passIconView, 2);
            Grid.SetColumn(passIconView, 1);
            loginGrid.Children.Add(passIconView);

            var passwordStack = new VerticalStackLayout
            {
                HeightRequest = 45,
                Margin = new Thickness(0, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            Grid.SetRow(passwordStack, 2);
            Grid.SetColumn(passwordStack, 2);
            entryPassword = new Entry
            {
                IsPassword = true,
                AutomationId = "Password",
                Keyboard = Keyboard.Text,
                MaxLength = 55,
                HeightRequest = 38,
                Placeholder = AppResources.PasswordText,
                PlaceholderColor = GetStaticResource<Color>("SecondaryThemeLight")
            };
            entryPassword.Behaviors.Add(requiredPassValidator);
            passwordStack.Children.Add(entryPassword);
            passwordStack.Children.Add(new StackLayout
            {
                BackgroundColor = GetStaticResource<Color>("SecondaryThemeLight"),
                HeightRequest = 1
            });
            loginGrid.Children.Add(passwordStack);

            lblPassMsg = new Label();
            Grid.SetRow(lblPassMsg, 3);
            Grid.SetColumn(lblPassMsg, 2);
            lblPassMsg.SetBinding(VisualElement.StyleProperty,
                new Binding("IsValid", converter: GetStaticResource<IValueConverter>("boolToStyleRequired"), source: requiredPassValidator));
            loginGrid.Children.Add(lblPassMsg);

            btnAuthenticate = new Button
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsEnabled = false,
                Style = GetStaticResource<Style>("BorderedButtonSecondaryLight"),
                Text = AppResources.LoginText,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(btnAuthenticate, 4);
            Grid.SetColumnSpan(btnAuthenticate, 3);
            btnAuthenticate.Clicked += OnAuthenticateClicked;
            var authenticateTrigger = new MultiTrigger(typeof(Button));
            authenticateTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Text", converter: GetStaticResource<IValueConverter>("isValidWebLogin"), source: entryWebLogin),
                Value = "true"
            });
            authenticateTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Text.Length", converter: GetStaticResource<IValueConverter>("dataHasBeenEntered"), source: entryPassword),
                Value = "true"
            });
            authenticateTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = true });
            btnAuthenticate.Triggers.Add(authenticateTrigger);
            loginGrid.Children.Add(btnAuthenticate);

            InnerActivityIndicator = new ActivityIndicator
            {
                IsVisible = false,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                Color = Colors.White,
                Margin = DeviceInfo.Platform == DevicePlatform.iOS ? new Thickness(0, 0, 10, 0) : new Thickness(0),
                Scale = DeviceInfo.Platform == DevicePlatform.iOS ? 1 : DeviceInfo.Platform == DevicePlatform.Android ? 0.7 : 0
            };
            Grid.SetRow(InnerActivityIndicator, 4);
            Grid.SetColumnSpan(InnerActivityIndicator, 3);
            loginGrid.Children.Add(InnerActivityIndicator);

            rootGrid.Children.Add(loginGrid);

            btnForgotPassword = new Button
            {
                Style = GetStaticResource<Style>("BorderedLinkButtonPrimaryLight"),
                Text = AppResources.ForgotUsernamePasswordText,
                WidthRequest = DeviceInfo.Platform == DevicePlatform.iOS ? 175 : DeviceInfo.Platform == DevicePlatform.Android ? 160 : 0
            };
            actionsStack = new StackLayout();
            actionsStack.Children.Add(btnForgotPassword);
            actionsView = new ContentView
            {
                Padding = new Thickness(40, 30, 40, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Content = actionsStack
            };
            Grid.SetRow(actionsView, 2);
            rootGrid.Children.Add(actionsView);

            var bioAuthenticationButton = new SfButton
            {
                StrokeThickness = 0,
                WidthRequest = 200,
                HeightRequest = 50,
                CornerRadius = new CornerRadius(25),
                Style = GetStaticResource<Style>("sfButtonStyle"),
                Background = Brush.White
            };
            bioAuthenticationButton.Clicked += bioAuthentication_Clicked;
            Grid.SetRow(bioAuthenticationButton, 3);
            bioAuthenticationButton.Content = new DataTemplate(new jl { root = this }.LoadDataTemplate);
            rootGrid.Children.Add(bioAuthenticationButton);

            var bioQuickPayButton = new SfButton
            {
                StrokeThickness = 0,
                WidthRequest = 60,
                HeightRequest = 80,
                Style = GetStaticResource<Style>("sfButtonStyle"),
                Background = Brush.White
            };
            bioQuickPayButton.Clicked += bioQuickPay_Clicked;
            Grid.SetRow(bioQuickPayButton, 4);
            bioQuickPayButton.Content = new DataTemplate(new jm { root = this }.LoadDataTemplate);
            rootGrid.Children.Add(bioQuickPayButton);

            var termsStack = new HorizontalStackLayout
            {
                Margin = new Thickness(0, 0, 0, 5),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(termsStack, 5);
            var termsTapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            termsTapGesture.Tapped += OnTermsTapped;
            termsStack.GestureRecognizers.Add(termsTapGesture);
            lblTerms = new Label
            {
                Style = GetStaticResource<Style>("LabelLinkStyle"),
                Text = AppResources.TermsText
            };
            termsStack.Children.Add(lblTerms);
            lblTermsIcon = new Label
            {
                FontFamily = "FontAwesome",
                Style = GetStaticResource<Style>("LabelLinkStyle"),
                Text = "\uF08E"
            };
            termsStack.Children.Add(lblTermsIcon);
            rootGrid.Children.Add(termsStack);

            busyIndicator = new SfBusyIndicator
            {
                IsRunning = false,
                IndicatorColor = GetStaticResource<Color>("PrimaryThemeDark"),
                AnimationType = Syncfusion.Maui.Core.AnimationType.Cupertino
            };
            Grid.SetRowSpan(busyIndicator, 6);
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                rootGrid.Children.Add(busyIndicator);
            }

            Content = new ScrollView { Content = rootGrid };
        }

        private static T GetStaticResource<T>(string key)
        {
            // Returns default(T) when there is no application or the key is missing; the cast
            // throws if the stored resource is of another type.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
                return (T)value;
            return default;
        }

        #endregion

        #region Event Handlers

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Both fields are cleared on every appearance so credentials filled in by a
                // biometric login do not remain after returning to this page.
                entryWebLogin.Text = "";
                entryPassword.Text = "";


                NetworkHelper networkHelper = new NetworkHelper();

                var connection = await networkHelper.IsInternetAvailableAsync();

                // Without a connection the view model is not created or bound, so vm stays null
                // (on a first appearance) and handlers that read vm will throw.
                if (!connection)
                {
                    ShowInternetConnectionToast();
                    return;
                }

                vm = new LoginViewModel();
                BindingContext = vm;
                loginGrid.Margin = GetLoginGridMarginByRequestForLoginBanner();

                // The fingerprint prompts run only when the current Shell page is this LoginPage
                // with its busy indicator idle; on any other page, or when Shell.Current is null,
                // the comparison with false fails and no prompt is shown.
                if ((Shell.Current?.CurrentPage as LoginPage)?.busyIndicator.IsRunning == false)
                {
                    var fingerPrintResult = await vm.FingerPrintConfigurationForAlertAsync();
                    if (fingerPrintResult == true)
                    {
                        var alert = await DisplayAlert("", AppResources.EnableFingerPrintLoginMsg1ForLoginPage, AppResources.YesText, AppResources.NoText);
                        // Yes leaves for BioMetricPage at once; No asks a second question that can
                        // turn biometric login on from here.
                        if (alert == true)
                        {
                            await Shell.Current.GoToAsync(nameof(BioMetricPage));
                            return;
                        }
                        else
                        {

                            var result = await DisplayAlert("", AppResources.EnableFingerPrintLoginMsg2, AppResources.YesText, AppResources.NoText);
                            if (result == true)
                            {
                                await EnableBiometricForLogin();
                            }
                        }
                    }
                    else
                    {
                        await vm.AskBiometricSettingPopUpAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowOrHideCloseIconView(false);
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();

            try
            {
                // Leaving this page is recorded as a logout tap for analytics; failures are
                // swallowed so navigation is not held up.
                await LogInOutFirebaseAnalyticsHelper.SetLoginOrLogoutReferenceAnalyticsAsync(Constants.LogoutTappedProperty);
            }
            catch (Exception ex)
            {
            }
        }

        private async void OnLoginLinkTapped(object sender, EventArgs e)
        {
            await AlleRix.Helpers.RemoteConfigPaymentLoader.RefreshConfigurableItemsAsync();
            await AlleRix.Helpers.RemoteConfigPaymentLoader.RefreshFAQListAsync();
            await Shell.Current.GoToAsync(nameof(FAQsPage));
        }

        private async void webLoginIconView_Tapped(object sender, EventArgs e)
        {
            if (vm.IsValid)
            {
                vm.IsValid = false;
                webLoginIconView.SetAsBusy(true);
                // The icon shows as busy for half a second before the forgot-username command
                // runs; vm.IsValid is false meanwhile, so further taps during the delay do
                // nothing.
                await Task.Delay(500);
                vm.ForgotUsernameExpiryCommand.Execute(null);
                vm.Username = entryWebLogin.Text;
                vm.IsValid = true;
                webLoginIconView.SetAsBusy(false);
            }
        }

        private void OnRegisterLinkTapped(object sender, EventArgs e)
        {
            Shell.SetNavBarIsVisible(this, false);

        }

        public async void OnAuthenticateClicked(object sender, EventArgs e)
        {
            // Both validators run before the view model's validation results are read, so each
            // field's message label is refreshed even when the other field fails.
            if (IsWebLoginValidated() && IsPasswordValidated())
            {
                await AuthenticateLikeXamarin();
            }
            else
            {
                lblTerms.IsEnabled = true;

                // Only password length is reported in an alert; an invalid login shows just its
                // inline message. A null password Text would throw on Length.
                if (entryPassword.Text.Length < 5)
                    await DisplayAlert(GlobalConstants.AlertInfoText, AppResources.UserPasswordLengthMsg, AppResources.OKButtonText);
            }
        }
        private async Task AuthenticateLikeXamarin()
        {
            // Disables the login button and shows the inner spinner for the whole profile request;
            // line 465 restores both on either outcome.
            ShowOrHideActivityIndicator(true);
            await vm.GetCustomerProfile();
            // GetCustomerProfile reports its outcome through vm.IsValid rather than a return
            // value.
            if (vm.IsValid)
            {
                await Shell.Current.GoToAsync(nameof(NewDashboardPage));
            }
            else
            {
                await DisplayAlert(GlobalConstants.AlertInfoText,
                    AppResources.InvalidUserPasswordErrorMessage,
                    AppResources.OKButtonText);
            }
            ShowOrHideActivityIndicator(false);
        }
        private async void forgotPassword_Clicked(object sender, EventArgs e)
        {
            var choice = await AlertHelper.ShowActionSheetAsync(
                this,
                AppResources.ResetPasswordAlertMsg,
                AppResources.CancelButtonText,
                AppResources.ResetPasswordMsg,
                AppResources.ForgotUsernameText + "(" + AppResources.RegisteredEmailText + ")");

            if (choice == AppResources.ResetPasswordMsg)
            {
                await Shell.Current.GoToAsync(nameof(ForgotPasswordPage));
            }
            else if (choice == AppResources.ForgotUsernameText + "(" + AppResources.RegisteredEmailText + ")")
            {
                await BtnForgotUsernameTappedAsync();
            }
        }

        private async Task BtnForgotUsernameTappedAsync()
        {
            ShowOrHideActivityIndicator(true);

            var result = await vm.ForgotExpiryAsync();

            string strMsg;

            var errorWrapper = await ErrorHelper.AlertHasErrorAsync(result);
            bool hasError;
            string title;

            // On success the alert body is built from GetErrorCodes and the title from the
            // sent-information message; other results take the error helper's text, or a generic
            // unexpected-error title when it reports no error.
            if (ApiOperationCheck.IsSuccessDataResult(result))
            {
                strMsg = ApiOperationCheck.GetErrorCodes(result);
                title = AppResources.MobileNumberSentInformationMessage;
                hasError = false;
            }
            else if (errorWrapper.hasError)
            {
                strMsg = errorWrapper.errorMsg;
                title = errorWrapper.title;
                hasError = errorWrapper.hasError;
            }
            else
            {
                strMsg = ApiOperationCheck.GetEncryptErrorMessages(result);
                title = AppResources.UnexpectedLabelText;
                hasError = true;
            }
            ShowOrHideActivityIndicator(false);
            await DisplayAlert(title, strMsg, AppResources.OKButtonText);
        }
        private async void OnTermsTapped(object sender, EventArgs e)
        {
            await AlleRix.Helpers.RemoteConfigPaymentLoader.RefreshPaymentConfigAsync();
            await AlleRix.Helpers.RemoteConfigPaymentLoader.RefreshOfflineCoverageListAsync();
            // Falls back to "PK" when no country code is stored under the shared preferences name,
            // so the terms page always gets a countryIso2 value.
            string countryIsoCode = !string.IsNullOrEmpty(Preferences.Get(GlobalConstants.CountryCodePropertyNameKey, string.Empty, GlobalConstants.SharingName))
                                    ? Preferences.Get(GlobalConstants.CountryCodePropertyNameKey, string.Empty, GlobalConstants.SharingName)
                                    : "PK";
            await Shell.Current.GoToAsync(nameof(TransferTermsPage) + "?countryIso2=" + countryIsoCode);
        }

        private async void bioAuthentication_Clicked(object? sender, EventArgs e)
        {
            var cachedEncryptedProfile =
                Preferences.Get(Helpers.GlobalConstants.EncryptedLoginProfilePropertyNameKey,
                string.Empty,
                Helpers.GlobalConstants.SharingName);
            if (string.IsNullOrEmpty(cachedEncryptedProfile))
            {
                // If there is no cached Encrypted Profile then Call API.

                bool responseerror = await vm.GetCustomerProfile();
                if (vm.IsValid)
                {
                    // Retries itself after a profile fetch; this stops only once the cached
                    // profile preference is non-empty and a secure preference exists, otherwise
                    // each successful fetch starts another round.
                    bioAuthentication_Clicked(null, null);
                }
                else
                {
                    await DisplayAlert(GlobalConstants.AlertInfoText,
                    AppResources.InvalidUserPasswordErrorMessage,
                    AppResources.OKButtonText);
                }
            }
            else
            {
                encryptedUserProfileArray = Transformer.ToListOfEncryptedData(cachedEncryptedProfile);
                var securePrefrence = await vm.GetSecurePreferencesAsync();
                if (securePrefrence is null)
                {
                    // The busy indicator is switched on here but not switched off on either
                    // outcome of this branch.
                    ShowOrHideBusyIndicator(true);
                    // If there is no secure preference then Call API.

                    bool responseerror = await vm.GetCustomerProfile();
                    if (vm.IsValid)
                    {
                        // Same self-retry as the empty-cache branch: it relies on
                        // GetCustomerProfile leaving a secure preference behind, or the handler
                        // keeps calling itself.
                        bioAuthentication_Clicked(null, null);
                    }
                    else
                    {
                        await DisplayAlert(GlobalConstants.AlertInfoText,
                        AppResources.InvalidUserPasswordErrorMessage,
                        AppResources.OKButtonText);
                    }
                    return;
                }

                var securityCode = securePrefrence.EncryptedKey;

                var request = new AuthenticationRequest
                {
                    UseDialogUI = true,
                    CancelTitle = AppResources.CancelText,
                    AllowAlternativeAuthentication = false
                };

                var result = await CrossFingerprint.Current.AuthenticateAsync(request);

                // A cancelled or failed fingerprint check exits silently, keeping the entries
                // empty.
                if (result.Status != FingerprintAuthenticationResultStatus.Succeeded)
                {
                    return;
                }

                // The stored key must hold at least two parts separated by Constants.BlockSpliter;
                // part 0 fills the login entry and part 1 the password entry, so a key without the
                // separator throws IndexOutOfRangeException here.
                entryWebLogin.Text = securityCode.Split(Constants.BlockSpliter)[0];
                entryPassword.Text = securityCode.Split(Constants.BlockSpliter)[1];
                IsBioLogin = true;

                await AuthenticateLikeXamarin();
            }
        }

        private async void bioQuickPay_Clicked(object? sender, EventArgs e)
        {
            var cachedEncryptedProfile =
                Preferences.Get(Helpers.GlobalConstants.EncryptedLoginProfilePropertyNameKey,
                string.Empty,
                Helpers.GlobalConstants.SharingName);

            if (string.IsNullOrEmpty(cachedEncryptedProfile))
            {
                return;
            }
            
            var securePrefrence = await vm.GetSecurePreferencesAsync();
            // With no secure preference, one is rebuilt from the cached profile list by matching
            // the stored login email; if no entry matches, FirstOrDefault gives null and null is
            // what gets serialized and stored.
            if (securePrefrence is null)
            {
                encryptedUserProfileArray = Transformer.ToListOfEncryptedData(cachedEncryptedProfile);
                EncryptedUserProfile = encryptedUserProfileArray.FirstOrDefault(x => x.Email == Preferences.Get(GlobalConstants.LoginUserEmailProperty, string.Empty, GlobalConstants.SharingName));
                await vm.SecurePreferences.SetAsync(Helpers.GlobalConstants.UserDecryptProfilePropertyNameKey,
                JsonStringSerializer<Models.EncryptedUserProfile>.Construct(EncryptedUserProfile));
                // Re-read after writing so the rest of the handler works from the stored form
                // rather than the in-memory profile.
                securePrefrence = await vm.GetSecurePreferencesAsync();
            }

            ShowOrHideBusyIndicator(true);
            var securityCode = securePrefrence.EncryptedKey;

            var request = new AuthenticationRequest
            {
                UseDialogUI = true,
                CancelTitle = AppResources.CancelText,
                AllowAlternativeAuthentication = false
            };

            var result = await CrossFingerprint.Current.AuthenticateAsync(request);

            // A cancelled or failed fingerprint check leaves the entries untouched and only hides
            // the indicator.
            if (result.Status != FingerprintAuthenticationResultStatus.Succeeded)
            {
                ShowOrHideBusyIndicator(false);
                return;
            }

            entryWebLogin.Text = securityCode.Split(Constants.BlockSpliter)[0];
            entryPassword.Text = securityCode.Split(Constants.BlockSpliter)[1];
            IsBioLogin = true;
            ShowOrHideBusyIndicator(false);
            // Quick pay fills the credentials but does not log in here; it hands over to the
            // popup.
            await AppService.ShowQadirLoginPopupAsync();
        }

        #endregion

        #region Entry Events

        private void entryPassword_Completed(object sender, EventArgs e)
        {
            IsPasswordValidated();
        }

        #endregion

        #region Private Methods

        private void ShowOrHideCloseIconView(bool isVisible)
        {
            actionsView.IsVisible = isVisible;
        }

        private void ShowOrHideActivityIndicator(bool isVisible)
        {
            // Shows the actions row whenever the spinner is toggled, including when it is hidden.
            actionsView.IsVisible = true;
            InnerActivityIndicator.IsRunning = isVisible;
            // The button is disabled while busy; the MultiTrigger on it can set IsEnabled again
            // when its conditions hold.
            btnAuthenticate.IsEnabled = !isVisible;
            InnerActivityIndicator.IsVisible = isVisible;
        }

        private bool IsWebLoginValidated()
        {
            webLoginValidator.Validate();
            return vm.WebLoginValidation.IsValid;
        }

        private bool IsPasswordValidated()
        {
            requiredPassValidator.Validate();
            return vm.PasswordValidation.IsValid;
        }

        #endregion
    }
}
