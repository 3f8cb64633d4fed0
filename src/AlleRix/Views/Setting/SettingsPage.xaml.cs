/*
 * Runs the settings screen. On load it fetches the contact-us configuration if it is not yet
 * cached, loads the language lookup list and shows the account name. Each tapped row plays a short
 * press animation and then navigates to a Shell route, opens a terms or privacy link, changes the
 * app culture, deregisters the device or signs out. The languageList field is filled by OnLoaded
 * and read by OnLanguageTapped. Network-bound work runs through AppShell.ExecuteIfConnected, and
 * failures are logged and shown as an error snackbar.
 */
using System.Globalization;
using AutoMapper;
using AlleRix.Constants;
using AlleRix.Managers;
using AlleRix.Resources.Languages;
using AlleRix.Views.Home;
using Tally.Engage.Models;
using Tally.Engage.Models.Core;
using Tally.Engage.Models.Customer;

namespace AlleRix.Views.Setting;

public partial class SettingsPage : ContentPage
{
    /// <summary>
    /// Used here only to fetch the contact-us details that supply the terms and privacy URLs.
    /// </summary>
    private readonly CustomerCareApiManager _apiManager = new CustomerCareApiManager();
    /// <summary>
    /// Starts empty, so tapping Language before OnLoaded finishes shows a sheet with no language
    /// options instead of failing.
    /// </summary>
    private List<LookupValueDisplay> languageList = new List<LookupValueDisplay>();

    public SettingsPage()
    {
        NavigationPage.SetHasNavigationBar(this, false);
        InitializeComponent();
        // Loading waits for the Loaded event because the constructor cannot await the API calls.
        Loaded += OnLoaded;
    }

    private async void OnLoaded(object sender, EventArgs e)
    {
        await AppShell.ExecuteIfConnected(async () =>
        {
            // The flag is set in the catch block, and the snackbar is shown after the try block
            // once the error has been logged.
            bool showAlert = false;
            try
            {
                // The result is cached on the shared MobileConfiguration, so later visits to this
                // page skip the call.
                if (AppShell.MobileConfiguration.Unauthenticated == null)
                {
                    var model = AppShell.CurrentBaseModel();
                    // A missing or non-numeric PartyId is sent as "-1". For example, "" and "A12"
                    // become "-1", while "123" is kept. IsNullOrEmpty runs first because All
                    // returns true on an empty string.
                    if (string.IsNullOrEmpty(model.PartyId) || !model.PartyId.All(char.IsDigit))
                    {
                        model.PartyId = "-1";
                    }
                    AppShell.MobileConfiguration.Unauthenticated = await _apiManager.GetContactUsDetails(model);
                }

                var lookupManager = new LookupApiManager();
                var dataSource = await lookupManager.GetLookupDetails(AppConstants.LookupCodes.MobileLanguage);
                // Copied to a list because the language sheet enumerates it on every tap.
                languageList = dataSource.ToList();

                // With no current user, the label text becomes null.
                lblAccountName.Text = AppShell.CurrentUser?.AccountName;
            }
            catch (Exception ex)
            {
                showAlert = true;
                ex.LogError(GetType().Name);
            }
            if (showAlert)
            {
                Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, Tally.Engage.Models.ToastNotificationType.Error);
            }
        });
    }

    /// <summary>
    /// Returning true consumes the hardware back press and sends the user to the home route
    /// instead. GoToAsync is not awaited.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        Shell.Current.GoToAsync("//home");
        return true;
    }

    private async void OnMyProfileTapped(object sender, EventArgs args)
    {
        // Scales the row down to 95% over 50 ms and back over another 50 ms. Navigation starts
        // only after both animations finish, so there is about a 100 ms delay.
        await gridMyProf.ScaleTo(0.95, 50, Easing.CubicOut);
        await gridMyProf.ScaleTo(1, 50, Easing.CubicIn);
        // The profile route receives "editable" as a query parameter. The Edit Profile row sends
        // true to the same route.
        Dictionary<string, object> keyValues = new Dictionary<string, object>
        {
            { "editable", false }
        };
        await Shell.Current.GoToAsync("//settings/profile", keyValues);
    }

    private async void OnEditProfileTapped(object sender, EventArgs args)
    {
        await gridEditProf.ScaleTo(0.95, 50, Easing.CubicOut);
        await gridEditProf.ScaleTo(1, 50, Easing.CubicIn);
        Dictionary<string, object> keyValues = new Dictionary<string, object>
        {
            { "editable", true }
        };
        await Shell.Current.GoToAsync("//settings/profile", keyValues);
    }

    private async void OnChangePasswordTapped(object sender, EventArgs args)
    {
        await gridChangePass.ScaleTo(0.95, 50, Easing.CubicOut);
        await gridChangePass.ScaleTo(1, 50, Easing.CubicIn);
        await Shell.Current.GoToAsync("//settings/changepassword");
    }

    private async void OnManageLinkedAccountsTapped(object sender, EventArgs args)
    {
        await gridManageLinkedAccounts.ScaleTo(0.95, 50, Easing.CubicOut);
        await gridManageLinkedAccounts.ScaleTo(1, 50, Easing.CubicIn);
        await Shell.Current.GoToAsync("//settings/managelinkedaccounts");
    }

    private async void OnContactUsTapped(object sender, EventArgs args)
    {
        await borderContactUS.ScaleTo(0.95, 50, Easing.CubicOut);
        await borderContactUS.ScaleTo(1, 50, Easing.CubicIn);
        await Shell.Current.GoToAsync("//settings/contactus");
    }

    private async void OnTermsTapped(object sender, EventArgs args)
    {
        await gridTerms.ScaleTo(0.95, 50, Easing.CubicOut);
        await gridTerms.ScaleTo(1, 50, Easing.CubicIn);
        // Returns quietly when the configuration has not loaded or the URL is empty. This also
        // keeps a null value out of the Uri constructor.
        if (string.IsNullOrEmpty(AppShell.MobileConfiguration.Unauthenticated?.TermsUrl)) return;
        await Browser.Default.OpenAsync(new Uri(AppShell.MobileConfiguration.Unauthenticated.TermsUrl), BrowserLaunchMode.SystemPreferred);
    }

    private async void OnPrivacyTapped(object sender, EventArgs args)
    {
        await gridPrivacy.ScaleTo(0.95, 50, Easing.CubicOut);
        await gridPrivacy.ScaleTo(1, 50, Easing.CubicIn);
        if (string.IsNullOrEmpty(AppShell.MobileConfiguration.Unauthenticated?.PrivacyUrl)) return;
        await Browser.Default.OpenAsync(new Uri(AppShell.MobileConfiguration.Unauthenticated.PrivacyUrl), BrowserLaunchMode.SystemPreferred);
    }

    private async void OnLanguageTapped(object sender, EventArgs args)
    {
        await stackLanguage.ScaleTo(0.95, 50, Easing.CubicOut);
        await stackLanguage.ScaleTo(1, 50, Easing.CubicIn);
        bool showAlert = false;
        List<string> languageDisplay = new List<string>();
        List<string> languageCode = new List<string>();
        await AppShell.ExecuteIfConnected(async () =>
        {
            // Builds two parallel lists: the culture codes and the labels shown to the user. For
            // example, a lookup item with Value "English" and Code "en-US" gives the label
            // "English (en-US)" and the code "en-US".
            foreach (var item in languageList)
            {
                LocaleItemWithCultureCode lc = new LocaleItemWithCultureCode();
                string displayCode = item.Code;
                CultureInfo culture = new CultureInfo(item.Code);
                lc.CultureCode = item.Code;
                lc.LanguageCode = culture.TwoLetterISOLanguageName;
                RegionInfo country = new RegionInfo(culture.Name);
                lc.CountryCode = country.TwoLetterISORegionName;
                languageCode.Add(lc.CultureCode);
                languageDisplay.Add(item.Value + " (" + displayCode + ")");
            }
            // Returns the chosen label, the cancel text, or null.
            var selectedAction = await DisplayActionSheet(AppResources.ChooseLanguageText, AppResources.CancelText, null, languageDisplay.ToArray());
            if (selectedAction != null)
            {
                // The chosen label is mapped back to a code by a substring test. For example,
                // "English (en-US)" contains "en-US".
                foreach (var item in languageCode)
                {
                    if (selectedAction.Contains(item))
                    {
                        // Choosing the culture that is already active does nothing.
                        if (item != AppResources.Culture.Name)
                        {
                            try
                            {
                                LocaleItemWithCultureCode lc = new LocaleItemWithCultureCode();
                                CultureInfo culture = new CultureInfo(item);
                                lc.CultureCode = item;
                                lc.LanguageCode = culture.TwoLetterISOLanguageName;
                                RegionInfo country = new RegionInfo(culture.Name);
                                lc.CountryCode = country.TwoLetterISORegionName;
                                // Applies the culture to the resource strings and to
                                // AppShell.LanguageCode, and stores it in Settings so it survives
                                // restarts. The shell is then replaced on the dispatcher so every
                                // page is rebuilt with strings in the new culture.
                                AppResources.Culture = new CultureInfo(lc.CultureCode);
                                AppShell.LanguageCode = lc.CultureCode;
                                Settings.CustomLanguageCode = AppShell.LanguageCode;
                                ((App)Application.Current).MainPage.Dispatcher.Dispatch(() =>
                                {
                                    ((App)Application.Current).MainPage = new AppShell();
                                });
                            }
                            catch (Exception ex)
                            {
                                showAlert = true;
                                ex.LogError(GetType().Name);
                            }

                            // Checked inside the loop, so the error snackbar appears for the
                            // failing language entry.
                            if (showAlert)
                            {
                                Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, Tally.Engage.Models.ToastNotificationType.Error);
                            }
                        }
                    }
                }
            }
        });
    }

    private async void OnDeregisterDeviceTapped(object sender, EventArgs args)
    {
        await gridDeregister.ScaleTo(0.95, 50, Easing.CubicOut);
        await gridDeregister.ScaleTo(1, 50, Easing.CubicIn);
        // Nothing happens unless the user confirms with Yes.
        var selection = await DisplayAlert(AppResources.DeregisterDeviceHeading, AppResources.DeregisterDeviceDescription, AppResources.YesText, AppResources.NoText);
        if (selection)
        {
            await AppShell.ExecuteIfConnected(async () =>
            {
                bool showAlert = false;
                try
                {
                    CustomerAccountApiManager accountApiManager = new CustomerAccountApiManager();
                    // A new AutoMapper configuration is built on each tap. It copies BaseModel
                    // properties with matching names onto DeregisterRequest. The device reference
                    // and Active "N" are then set by hand, after mapping.
                    var config = new MapperConfiguration(cfg =>
                    {
                        cfg.CreateMap<BaseModel, DeregisterRequest>();
                    });
                    var mapper = config.CreateMapper();
                    var model = AppShell.CurrentBaseModel();
                    DeregisterRequest req = mapper.Map<DeregisterRequest>(model);
                    req.DeviceRef = Settings.DeviceReference;
                    req.Active = "N";

                    var response = await accountApiManager.DeregisterDevice(req);
                    // A null message list leaves the user signed in with no feedback. Each
                    // non-error message triggers a logout and an info snackbar showing that
                    // message, and a response made only of error messages shows nothing.
                    if (response.ResponseMessages != null)
                    {
                        foreach (var res in response.ResponseMessages)
                        {
                            if (res.MessageType != Tally.Engage.Models.ResponseMessageType.Error)
                            {
                                await AppShell.Current.Logout();
                                Utils.ShowSnackBar(res.Message, AppConstants.ToastTimeSpan, Tally.Engage.Models.ToastNotificationType.Info);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    showAlert = true;
                    ex.LogError(GetType().Name);
                }
                if (showAlert)
                {
                    Utils.ShowSnackBar(AppResources.ExceptionDesc, AppConstants.ToastTimeSpan, Tally.Engage.Models.ToastNotificationType.Error);
                }
            });
        }
    }

    private async void OnLogoutTapped(object sender, EventArgs args)
    {
        await gridLogout.ScaleTo(0.95, 50, Easing.CubicOut);
        await gridLogout.ScaleTo(1, 50, Easing.CubicIn);
        // These dialog strings are literal text, not taken from AppResources.
        var selection = await DisplayAlert("Sign Out", "Signing out will clear the saved biometrics.\nAre you sure you want to Sign Out?", "Sign Out", "Cancel");
        // Logout is started without being awaited, so this handler returns before it finishes.
        if (selection)
        AppShell.Current.Logout();
    }

    private async void OnLogOffClicked(object sender, EventArgs e)
    {
        // Log Off does not call Logout. It only clears the IsAuthenticated and HidePopup flags and
        // replaces the main page with a new AppShell.
        var selection = await DisplayAlert("Log Off", "Are you sure you want to Log Off?", "Log Off", "Cancel");
        if (selection)
        {
            AppShell.IsAuthenticated = false;
            AppShell.HidePopup = false;
            Application.Current.MainPage = new AppShell();
        }
    }
}
