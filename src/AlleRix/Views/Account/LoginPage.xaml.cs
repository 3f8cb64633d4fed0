/*
 * Runs the login screen, which signs a user in with a password or with biometrics and then gates
 * entry to the home route on a server app-version check. When the page loads, it fetches contact
 * details for signed-out users once and caches them on the shell's mobile configuration; the terms
 * link reads its URL from that cache. Both sign-in paths share the same shape: the call runs only
 * when connected, the login button shows a spinner during the request, and a successful response
 * sets the shell's current user and authenticated flag before OnSuccessfulLogin runs. After that,
 * ValidAppVersion decides whether to navigate.
 */
using AutoMapper;
using Microsoft.Maui.ApplicationModel;
using RestSharp;
using AlleRix.Constants;
using AlleRix.Managers;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Microsoft.Maui.Accessibility;
using Tally.Engage.Models;
using AlleRix.Resources.Languages;
using Application = Microsoft.Maui.Controls.Application;
using Button = Microsoft.Maui.Controls.Button;
using Page = Microsoft.Maui.Controls.Page;
using WebView = Microsoft.Maui.Controls.WebView;

namespace AlleRix.Views.Account;

public partial class LoginPage : ContentPage
{
    private WebView termsView;
    /// <summary>
    /// Used by both sign-in paths: password validation and biometric token validation.
    /// </summary>
    private readonly CustomerUsersApiManager _apiManager = new();
    /// <summary>
    /// Used only by ValidAppVersion for the server app-version check.
    /// </summary>
    private readonly CustomerAccountApiManager _accountsApiManager = new();
    public LoginPage()
    {
        Initialize();
        Loaded += OnLoaded;
    }

    protected void Initialize()
    {
        // If building the XAML throws, the Completed handlers below are never attached, and the
        // user sees a generic error snackbar instead.
        try
        {
            InitializeComponent();

            // Pressing return in the login field moves focus to the password field only when
            // something has been typed.
            entryWebLogin.Completed += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(this.entryWebLogin.Text))
                {
                    entryPassword.Focus();
                }
            };

            // Pressing return in the password field submits, the same as the login button.
            entryPassword.Completed += (sender, e) =>
            {
                ValidateUser();
            };
        }
        catch (Exception exception)
        {
            Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
        }

        // This wiring sits outside the try, so it runs even after a failed InitializeComponent.
        btnForgotPassword.Clicked += async (sender, e) => {
            await Shell.Current.GoToAsync("//LoginPage/forgotpassword");
        };       
    }

    private async void OnLoaded(object? sender, EventArgs e)
    {
        await AppShell.ExecuteIfConnected(async () => {
            var showAlert = false;

            try
            {
                busyIndicator.IsRunning = true;

                webLoginIcon.Text = FontAwesome.FAUser;
                this.entryWebLogin.Keyboard = Keyboard.Text;
                this.entryWebLogin.Placeholder = AppResources.UsernameText;

                var apiManager = new CustomerCareApiManager();
                // The contact-us details are fetched only while the cache is empty, so later loads
                // of this page skip the request. A failed fetch leaves the cache null, and the
                // next load tries again.
                if (AppShell.MobileConfiguration.Unauthenticated == null)
                {
                    BaseModel model = AppShell.CurrentBaseModel();
                    // A party id that is empty or contains any non-digit is sent as "-1". For
                    // example, "" or "A12" becomes "-1", while "123" is kept.
                    if (string.IsNullOrEmpty(model.PartyId) || !model.PartyId.All(char.IsDigit))
                    {
                        model.PartyId = "-1";
                    }

                    AppShell.MobileConfiguration.Unauthenticated = await apiManager.GetContactUsDetails(model);

                }
            }
            catch (Exception exception)
            {
                showAlert = true;
                Utils.LogError(exception, this.GetType().Name);
            }
            finally
            {
                busyIndicator.IsRunning = false;
            }

            // The snackbar is shown after the finally block, so the spinner has already stopped
            // before the error appears.
            if (showAlert)
            {
                Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
            }
        });
    }
    /// <summary>
    /// The button text is cleared while busy so that only the inner spinner shows. The button is
    /// disabled, which blocks a second submit until the current one finishes.
    /// </summary>
    private async void OnIsBusy(bool value)
    {
        if (value)
        {
            btnAuthenticate.IsEnabled = false;
            btnAuthenticate.Text = "";
            InnerActivityIndicator.IsVisible = true;
        }
        else
        {
            btnAuthenticate.IsEnabled = true;
            btnAuthenticate.Text = AppResources.LoginText;
            InnerActivityIndicator.IsVisible = false;
        }
        InnerActivityIndicator.IsRunning = value;
    }

    private void OnAuthenticateClicked(object? sender, EventArgs e)
    {
        ValidateUser();
    }    

    private async void ValidateUser()
    {
        // Both fields must be non-empty; otherwise no request is made and a required-fields
        // snackbar is shown.
        if (!string.IsNullOrEmpty(this.entryWebLogin.Text) && !string.IsNullOrEmpty(this.entryPassword.Text))
        {
            await AppShell.ExecuteIfConnected(async () =>
            {
                OnIsBusy(true);

                // Keeps the busy state on screen for at least one second before the request is
                // sent.
                await Task.Delay(1000);
                
                var showAlert = false;
                try
                {
                    var installedVersion = AppInfo.Current.VersionString;
                    var response = await _apiManager.ValidateUser(new LoginCredentials
                    {
                        OSSLogin = this.entryWebLogin.Text,
                        Password = this.entryPassword.Text,
                        DeviceID = Settings.DeviceReference,
                        DeviceModel = DeviceInfo.Current.Model,
                        DeviceVersion = DeviceInfo.Current.VersionString,
                        DevicePlatform = DeviceInfo.Current.Platform.ToString(),
                        DeviceIdiom = DeviceInfo.Idiom.ToString(),
                        AppVersion = installedVersion

                    });

                    // Success means a non-null response whose message type is Success. Any other
                    // result falls to the else branch.
                    if (response?.ResponseMessage != null && response.ResponseMessage.MessageType == ResponseMessageType.Success)
                    {
                        AppShell.CurrentUser = response.Result;
                        AppShell.IsAuthenticated = true;
                        // The party id of the returned user becomes the selected id. Both tokens
                        // are saved to secure storage before OnSuccessfulLogin runs.
                        Settings.SelectedId = response.Result.PartyId.ToString();
                        await SecureStorage.Default.SetAsync("access_token", response.Token.AccessToken);
                        await SecureStorage.Default.SetAsync("refresh_token", response.Token.RefreshToken);

                        await AppShell.Current.OnSuccessfulLogin();

                        // Navigation to home happens only when the version check returns true.
                        // Otherwise the user stays on this page with whatever messages the check
                        // showed.
                        if (ValidAppVersion())
                            await Shell.Current.GoToAsync("//home");
                    }
                    else
                    {
                        // A null response also lands here. Reading its message then throws, and
                        // the catch below reports the generic error. The password is cleared so
                        // the user has to retype it.
                        AppShell.IsAuthenticated = false;
                        AppShell.HasSessionExpired = true;
                        this.entryPassword.Text = string.Empty;
                        // Server messages containing "Sql Exception:" are replaced with the
                        // generic application-error text.
                        Utils.ShowNotification(response.ResponseMessage.Message.Contains("Sql Exception:") ? AppResources.ApplicationError : response.ResponseMessage.Message, ToastNotificationType.Error);
                    }
                }
                catch (Exception exception)
                {
                    showAlert = true;
                    Utils.LogError(exception, this.GetType().Name);
                }
                finally
                {
                    OnIsBusy(false);
                }

                if (showAlert)
                {
                    Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
                }
            });            
        }
        else
        {
            Utils.ShowSnackBar(AppResources.RequiredFieldsDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
        }
    }

    private async void bioAuthentication_Clicked(object sender, EventArgs e)
    {
        await AppShell.ExecuteIfConnected(async () => {
            var showAlert = false;

            try
            {
                // The biometric prompt appears only when all of these hold: the device supports
                // it, the stored "biometric_enabled" flag parses as true, and a stored party id
                // and auth token both exist. If any is missing, nothing visible happens apart from
                // the finally block resetting the button.
                bool isAvailable = await CrossFingerprint.Current.IsAvailableAsync(false);
                var biometric_enabled = await SecureStorage.Default.GetAsync("biometric_enabled");
                var biometric_partyid = await SecureStorage.Default.GetAsync("biometric_partyid");
                var auth_token = await SecureStorage.Default.GetAsync("auth_token");
                var bioEnabled = biometric_enabled != null ? Convert.ToBoolean(biometric_enabled) : false;

                if (isAvailable && bioEnabled && !string.IsNullOrEmpty(biometric_partyid) && !string.IsNullOrEmpty(auth_token))
                {
                    var config = new AuthenticationRequestConfiguration("Login using biometrics", "Confirm login with your biometrics");

                    var result = await CrossFingerprint.Current.AuthenticateAsync(config);

                    // The spinner starts only after the system prompt closes, so it is not shown
                    // while the user is scanning.
                    OnIsBusy(true);

                    await Task.Delay(1000);                    

                    if (result.Authenticated)
                    {
                        // The stored party id becomes the selected id before the token is sent for
                        // validation.
                        Settings.SelectedId = biometric_partyid;

                        // The stored auth token is turned into the request token that the
                        // biometric validation call sends.
                        var token = AppShell.GetAuthRequestToken(auth_token != null ? auth_token : "");
                        var response = await _apiManager.ValidateWithBiometrics(token);

                        if (response?.ResponseMessage != null && response.ResponseMessage.MessageType == ResponseMessageType.Success)
                        {
                            AppShell.CurrentUser = response.Result;
                            AppShell.IsAuthenticated = true; 
                            await AppShell.Current.OnSuccessfulLogin();

                            if (ValidAppVersion())
                                await Shell.Current.GoToAsync("//home");
                        }
                        else
                        {
                            AppShell.IsAuthenticated = false;
                            AppShell.HasSessionExpired = true;
                            Utils.ShowNotification(response.ResponseMessage.Message.Contains("Sql Exception:") ? AppResources.ApplicationError : response.ResponseMessage.Message, ToastNotificationType.Error);
                        }
                    }
                    else
                    {
                        // This covers a failed or cancelled biometric check. No server call is
                        // made.
                        Utils.ShowNotification("Access denied", ToastNotificationType.Error);
                    }
                }
            }
            catch (Exception exception)
            {
                showAlert = true;
                Utils.LogError(exception, this.GetType().Name);
            }
            finally
            {
                // The reset runs on every path, including the ones where the spinner was never
                // started.
                OnIsBusy(false);
            }

            if (showAlert)
            {
                Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
            }
        });
    }

    private async void bioQuickPay_Clicked(object sender, EventArgs e)
    {
        // The button does nothing when no quick-pay URL is configured.
        if (!string.IsNullOrEmpty(AppConstants.QuickPayURL))
        {
            await Browser.Default.OpenAsync(new Uri(AppConstants.QuickPayURL), BrowserLaunchMode.SystemPreferred);
        }
    }

    private async void OnTermsTapped(object? sender, EventArgs args)
    {
        // The link does nothing until OnLoaded has cached the configuration with a terms URL.
        if(!string.IsNullOrEmpty(AppShell.MobileConfiguration.Unauthenticated?.TermsUrl))
        {
            await Browser.Default.OpenAsync(new Uri(AppShell.MobileConfiguration.Unauthenticated.TermsUrl), BrowserLaunchMode.SystemPreferred);
        }
    }

    /// <summary>
    /// Returns false when the response is null, when its message list is empty, or at the first
    /// ERROR message. Returns true when the message list is null, when no ERROR message appears, or
    /// when the check throws, since the exception is only logged. For example, messages [INFO,
    /// ERROR] show an info toast, then an error toast, and return false.
    /// </summary>
    public bool ValidAppVersion()
    {
        try
        {
            MapperConfiguration config = new MapperConfiguration(cfg =>
            {
                // Copies the base model's matching properties into the device details, then the
                // installed version overwrites AppVersion.
                cfg.CreateMap<BaseModel, DeviceDetails>();
            });
            IMapper iMapper = config.CreateMapper();
            DeviceDetails deviceDetails = iMapper.Map<DeviceDetails>(AppShell.CurrentBaseModel());

            deviceDetails.AppVersion = AppInfo.Current.VersionString;

            // Blocks until the server check finishes so that callers get a plain bool. Running it
            // on the thread pool keeps the awaited call from resuming on the context being
            // blocked.
            var response = Task.Run(async () => await _accountsApiManager.CheckMobileAppVersion(deviceDetails)).GetAwaiter().GetResult();

            if (response?.ResponseMessages != null)
            {

                if (response.ResponseMessages.Count() > 0)
                {
                    foreach (ResponseMessage item in response.ResponseMessages)
                    {
                        // The message type's enum name is compared in upper case. Types other than
                        // Info, Warning and Error, such as Success, hit the default and are
                        // ignored.
                        switch (item.MessageType.ToString().ToUpper())
                        {
                            case "INFO":
                                Utils.ShowNotification(item.Message, ToastNotificationType.Info);
                                
                                break;
                            case "WARNING":
                                // An out-of-date warning shows the update dialog but does not stop
                                // the loop, so the method can still return true and navigate home.
                                if (item.Message.Contains(@"App is out of date"))
                                {
                                    UpdateAppAlert(item.Message);
                                }
                                else
                                {
                                    Utils.ShowNotification(item.Message, ToastNotificationType.Warning);
                                }
                                break;
                            case "ERROR":
                                string message = item.Message.Contains(@"Sql Exception:") ? AppResources.ApplicationError : item.Message;
                                // The check runs on the mapped message, but the dialog receives
                                // the original server text.
                                if (message.Contains(@"App is out of date"))
                                {
                                    UpdateAppAlert(item.Message);
                                }
                                else
                                {
                                    Utils.ShowNotification(message, ToastNotificationType.Error);
                                }
                               
                                return false;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (response == null)
            {
                return false;
            }
        }
        catch (Exception exception)
        {
            Utils.LogError(exception, this.GetType().Name);
        }
        return true;
    }

    private async void UpdateAppAlert(string message)
    {
        // Callers do not wait for this dialog, because ValidAppVersion has already returned before
        // the user answers.
        bool confirm = await DisplayAlert("Update App?", message, "Update", "Cancel");
        if (confirm)
        {
            await Launcher.TryOpenAsync("https://play.google.com/store/apps/details?id=com.dalsavio.myaccount");
        }
    }
}
