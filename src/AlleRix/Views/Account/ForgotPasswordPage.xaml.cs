/*
 * Lets a user request a password reminder by entering a login, sending it with device and app
 * details through CustomerUsersApiManager. Pressing Enter in the login field or tapping the submit
 * button both call SendPasswordReminder. The request runs inside a callback passed to
 * AppShell.ExecuteIfConnected. OnIsBusy disables the button around the call, and that disabled
 * state also stops the Enter key from submitting again mid-request.
 */
using AlleRix.Constants;
using AlleRix.Managers;
using Tally.Engage.Models;

namespace AlleRix.Views.Account;

public partial class ForgotPasswordPage : ContentPage
{
    /// <summary>
    /// One manager instance is created with the page and reused for every reminder request it
    /// sends.
    /// </summary>
    readonly CustomerUsersApiManager _apiManager = new();
    public ForgotPasswordPage()
	{
        NavigationPage.SetHasNavigationBar(this, false);

        Initialize();
    }

    protected void Initialize()
    {
        InitializeComponent();

        // The IsEnabled check matters because OnIsBusy disables the button while a request runs,
        // so pressing Enter then sends nothing.
        entryWebLogin.Completed += (sender, e) =>
        {
            if (btnSubmit.IsEnabled)
                SendPasswordReminder();
        };

        btnSubmit.Clicked += async (sender, e) =>
        {
            SendPasswordReminder();
        };
    }

    protected async void SendPasswordReminder()
    { 
        // A null or empty login sends no request and shows only the required-fields snack bar.
        if (!string.IsNullOrEmpty(entryWebLogin.Text))
        {
            await AppShell.ExecuteIfConnected(async () =>
            {
                OnIsBusy(true);

                // The generic error is deferred through this flag so it appears only after the
                // finally block has restored the button.
                bool showAlert = false;

                try
                {
                                        var res = await _apiManager.SendPasswordReminder(new()
                    {
                        OSSLogin = entryWebLogin.Text,
                        DeviceID = Settings.DeviceReference,
                        DeviceModel = DeviceInfo.Current.Model,
                        DeviceVersion = DeviceInfo.Current.VersionString,
                        DevicePlatform = DeviceInfo.Current.Platform.ToString(),
                        DeviceIdiom = DeviceInfo.Idiom.ToString(),
                        AppVersion = AppInfo.Current.VersionString
                    });
                    
                    // When ResponseMessages is null, a successful call shows nothing to the user.
                    if (res.ResponseMessages != null)
                    {
                        foreach (var message in res.ResponseMessages)
                        {
                            // Information messages go to a notification. Other messages go to an
                            // error snack bar, with any text containing "Sql Exception:" replaced by
                            // the generic application error.
                            if (message.MessageType == ResponseMessageType.Information)
                                Utils.ShowNotification(message.Message);
                            else
                                Utils.ShowSnackBar(message.Message.Contains("Sql Exception:") ? AlleRix.Resources.Languages.AppResources.ApplicationError : message.Message, AppConstants.ToastTimeSpan, type: ToastNotificationType.Error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged under the page's type name and reported with a generic
                    // message instead of the exception text.
                    showAlert = true;
                    Utils.LogError(ex, this.GetType().Name);
                }
                finally
                {
                    // Runs whether or not the call throws, so the button is never left disabled.
                    OnIsBusy(false);
                }

                if (showAlert)
                    Utils.ShowSnackBar(AlleRix.Resources.Languages.AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, type: ToastNotificationType.Error);
            });
        }
        else
            Utils.ShowSnackBar(AlleRix.Resources.Languages.AppResources.RequiredFieldsDesc, AppConstants.ToastTimeSpan, type: ToastNotificationType.Error);
    }

    private async void OnIsBusy(bool value)
    {
        // While busy, the button text is cleared and the activity indicator is shown in its place;
        // otherwise the localized submit text returns.
        if (value)
        {
            btnSubmit.IsEnabled = false;
            btnSubmit.Text = "";
            InnerActivityIndicator.IsVisible = true;
        }
        else
        {
            btnSubmit.IsEnabled = true;
            btnSubmit.Text = AlleRix.Resources.Languages.AppResources.SubmitText;
            InnerActivityIndicator.IsVisible = false;
        }

        InnerActivityIndicator.IsRunning = value;
    }
}
