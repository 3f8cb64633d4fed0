/*
 * Shows a returning-user sign-in screen with the last stored account number and offers biometric
 * login, switching account, quick pay and a terms link. On load it fills the account label from
 * secure storage and fetches the unauthenticated contact-us configuration if none is cached; the
 * terms link later reads it. The login handler runs only when connected and prompts for a
 * fingerprint when biometrics are available and enabled for a stored party id. After that it
 * validates the stored token, marks the shell authenticated, runs queued post-login work and
 * checks the app version before navigating home.
 */
using AutoMapper;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Tally.Engage.Models;
using AlleRix.Constants;
using AlleRix.Managers;
using AlleRix.Resources.Languages;

namespace AlleRix.Views.Account;

public partial class LoggedInPage : ContentPage
{
    /// <summary>
    /// Used only by ValidAppVersion for the server-side version check.
    /// </summary>
    private readonly CustomerAccountApiManager _accountsApiManager = new CustomerAccountApiManager();
    public LoggedInPage()
    {
        InitializeComponent();
        Loaded += OnLoaded;

        // Login With another account
        btnLoginWithAnotherAccount.Clicked += async (s, v) =>
        {
            // Force logout
            await AppShell.Current.LoginWithAnotherAccount();
        };
    }

    async void OnLoaded(object sender, EventArgs e)
    {
        // Get last logged in user partycode
        lblAccountNum.Text = await SecureStorage.Default.GetAsync("biometric_partycode");

        CustomerCareApiManager apiManager = new CustomerCareApiManager();
        // Fetched only when not already cached on the shared configuration, so repeat visits reuse
        // it and OnTermsTapped can find TermsUrl.
        if (AppShell.MobileConfiguration.Unauthenticated == null)
        {
            var baseModel = AppShell.CurrentBaseModel();
            // A party id that is empty or has any non-digit, such as "A12", is sent as "-1"
            // instead.
            if (string.IsNullOrEmpty(baseModel.PartyId) || !baseModel.PartyId.All(char.IsDigit))
                baseModel.PartyId = "-1";
            AppShell.MobileConfiguration.Unauthenticated = await apiManager.GetContactUsDetails(baseModel);
        }
    }

    /// <summary>
    /// Switches the authenticate button between busy (disabled, no text or icon, spinner visible
    /// and running) and normal (fingerprint icon, localized login text, spinner hidden).
    /// </summary>
    private async void OnIsBusy(bool value)
    {
        if (value)
        {
            btnAuthenticate.IsEnabled = false;
            btnAuthenticate.Text = "";
            btnAuthenticate.ImageSource = null;
            InnerActivityIndicator.IsVisible = true;
        }
        else
        {
            btnAuthenticate.IsEnabled = true;
            btnAuthenticate.ImageSource = "fingerprint_white.png";
            btnAuthenticate.Text = AppResources.LoginText;
            InnerActivityIndicator.IsVisible = false;
        }
        InnerActivityIndicator.IsRunning = value;
    }

    private async void btnLogin_Clicked(object sender, EventArgs e)
    {
        // Execute Request if connected else show error alert           
        await AppShell.ExecuteIfConnected(async () =>
        {
            // Holds the error snackbar back until finally has restored the button.
            bool showAlert = false;
            try
            {
                var isAvailable = await CrossFingerprint.Current.IsAvailableAsync(false);
                var biometric_enabled = await SecureStorage.Default.GetAsync("biometric_enabled");
                var biometric_partyid = await SecureStorage.Default.GetAsync("biometric_partyid");
                var auth_token = await SecureStorage.Default.GetAsync("auth_token");
                // A missing flag counts as disabled; a stored value that is not a boolean string
                // makes Convert.ToBoolean throw, which reaches catch and shows the error snackbar.
                var isBiometricEnabled = biometric_enabled is not null ? Convert.ToBoolean(biometric_enabled) : false;

                // If any condition fails, nothing is shown and only the finally reset runs.
                if ((isAvailable && isBiometricEnabled) && !string.IsNullOrEmpty(biometric_partyid))
                {
                    var request = new AuthenticationRequestConfiguration("Login using biometrics", "Confirm login with your biometrics");
                    var result = await CrossFingerprint.Current.AuthenticateAsync(request);
                    // Busy state starts only after the prompt returns, then holds for one second
                    // before the result is acted on.
                    OnIsBusy(true);
                    await Task.Delay(1000);
                    if (result.Authenticated)
                    {
                        Settings.SelectedId = biometric_partyid;
                        var userApi = new CustomerUsersApiManager();
                        // A missing stored token is passed as an empty string.
                        var tokens = AppShell.GetAuthRequestToken(auth_token ?? "");
                        AppShell.CurrentUser = (await userApi.ValidateWithBiometrics(tokens)).Result;
                        AppShell.IsAuthenticated = true;

                        // Run Biometrics queued items
                        await AppShell.Current.OnSuccessfulLogin();

                        // On a failed version check the user stays on this page, although already
                        // marked authenticated and with post-login work done.
                        if (!ValidAppVersion())
                            return;

                        await Shell.Current.GoToAsync("//home");
                    }
                    else
                    {
                        Utils.ShowNotification("Access denied", ToastNotificationType.Error);
                    }
                }
                
            }
            catch (Exception ex)
            {
                showAlert = true;
                Utils.LogError(ex, this.GetType().Name);
            }
            finally
            {
                // Runs on every path, including the early return above and the denied case.
                OnIsBusy(false);
            }

            if (showAlert)
                Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
        });
    }

    private async void bioQuickPay_Clicked(object sender, EventArgs e)
    {
        // Nothing opens when no quick pay URL is configured.
        if (!string.IsNullOrEmpty(AppConstants.QuickPayURL))
            await Browser.Default.OpenAsync(AppConstants.QuickPayURL, BrowserLaunchMode.SystemPreferred);
    }

    private async void OnTermsTapped(object sender, EventArgs args)
    {
        // A missing configuration or empty TermsUrl does nothing.
        if (!string.IsNullOrEmpty(AppShell.MobileConfiguration.Unauthenticated?.TermsUrl))
            await Browser.Default.OpenAsync(AppShell.MobileConfiguration.Unauthenticated.TermsUrl, BrowserLaunchMode.SystemPreferred);
    }

    /// <summary>
    /// Maps the current base model to device details, adds the running app version and waits for
    /// the server check. Returns false for a null result, an empty message list or the first ERROR
    /// message. Returns true when the message list is null, when messages hold no ERROR, or when an
    /// exception is thrown and logged.
    /// </summary>
    public bool ValidAppVersion()
    {
        try
        {
            var mappingConfig = new MapperConfiguration(cfg => { cfg.CreateMap<BaseModel, DeviceDetails>(); });
            var mapper = mappingConfig.CreateMapper();
            var baseModel = AppShell.CurrentBaseModel();
            var deviceDetails = mapper.Map<DeviceDetails>(baseModel);
            deviceDetails.AppVersion = AppInfo.Current.VersionString;
            // Task.Run with GetResult blocks the caller until the check completes.
            var validationResult = Task.Run(async () => await _accountsApiManager.CheckMobileAppVersion(deviceDetails)).GetAwaiter().GetResult();

            if (validationResult?.ResponseMessages != null)
            {
                if (validationResult.ResponseMessages.Count() > 0)
                {
                    // Show messages
                    foreach (var message in validationResult.ResponseMessages)
                    {
                        // Types are compared by upper-cased name; any other type is skipped and
                        // the loop continues.
                        switch (message.MessageType.ToString().ToUpper())
                        {
                            case "INFO": // Show blue toast
                                Utils.ShowNotification(message.Message, ToastNotificationType.Info);
                                break;
                            case "WARNING": // Show yellow toast
                                // Out-of-date warnings open the update dialog instead of a toast;
                                // UpdateAppAlert is not awaited, so the loop and method go on
                                // before the user answers.
                                if (message.Message.Contains("App is out of date"))
                                    UpdateAppAlert(message.Message);
                                else
                                    Utils.ShowNotification(message.Message, ToastNotificationType.Warning);
                                break;
                            case "ERROR": // Show red toast and Exit app
                                // Messages containing "Sql Exception:" are replaced by generic
                                // localized error text, but the update dialog still receives the
                                // original message.
                                string errorMessage = !message.Message.Contains("Sql Exception:") ?
                                                        message.Message :
                                                        AppResources.ApplicationError;
                                if (errorMessage.Contains("App is out of date"))
                                    UpdateAppAlert(message.Message);
                                else
                                    Utils.ShowNotification(errorMessage, ToastNotificationType.Error);
                                // The first ERROR ends processing of the remaining messages and
                                // fails the check.
                                return false;

                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (validationResult == null)
            {
                // Exit app   
                return false;
            }
        }
        catch (Exception ex)
        {
            Utils.LogError(ex, this.GetType().Name);
        }
        return true;
    }

    /// <summary>
    /// Only the "Update" choice opens the store listing; the result of TryOpenAsync is ignored.
    /// </summary>
    private async void UpdateAppAlert(string message)
    {
        var answer = await DisplayAlert("Update App?", message, "Update", "Cancel");
        if (answer)
            await Launcher.TryOpenAsync("https://play.google.com/store/apps/details?id=com.dalsavio.myaccount");
    }
}
