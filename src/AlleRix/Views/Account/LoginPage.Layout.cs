/*
 * Builds the login page in code. It has a logo, a login grid whose username and password
 * validators style the icons and messages through converters, a forgot-password link, biometric
 * and quick-pay buttons, and a terms link. The login button starts disabled, and a MultiTrigger
 * enables it only while both converter conditions return "true". ShowOrHideActivityIndicator swaps
 * the button for a spinner while work runs. Styles and colours come from the application resource
 * dictionary.
 */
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
using AlleRix.Resources.Languages;
using AlleRix.ViewModels;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using AlleRix.Views.Account;
using AlleRix.Views.Payment;
using iOS = Microsoft.Maui.Controls.PlatformConfiguration.iOS;
using iOSPage = Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page;

namespace AlleRix.Views.Account
{
    public partial class LoginPage : ContentPage
    {
        #region Declaration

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

        #region Layout

        /// <summary>
        /// The root grid has six rows. Row 0 is fixed at 300 for the logo, and rows 1 to 5 share
        /// the remaining height for the login grid, actions, biometric button, quick-pay button and
        /// terms link. The busy indicator spans all six rows but is added only on Android, and the
        /// whole grid is wrapped in a ScrollView so it can scroll on small screens.
        /// </summary>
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

            webLoginIcon = new Label { FontFamily = "FontAwesome", Text = FontAwesome.FAUser };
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

            passwordSuccessErrorIcon = new Label { FontFamily = "FontAwesome", Text = FontAwesome.FALock };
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
            bioAuthenticationButton.Content = CreateBiometricOptionsTemplate();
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
            bioQuickPayButton.Content = CreateQuickPayTemplate();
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
                Text = FontAwesome.FAExternalLink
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

        /// <summary>
        /// Only hides the navigation bar again; it does not navigate anywhere.
        /// </summary>
        private void OnRegisterLinkTapped(object sender, EventArgs e)
        {
            Shell.SetNavBarIsVisible(this, false);

        }

        #endregion

        #region Private Methods

        private void ShowOrHideCloseIconView(bool isVisible)
        {
            // Toggles the row that holds the forgot-password link.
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

        #endregion
    }
}
