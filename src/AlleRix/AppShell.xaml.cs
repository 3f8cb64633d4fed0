using Tally.Engage.Models.CustomerCare;
using Tally.Engage.Models.Mobile;
using AlleRix.Resources.Languages;
using AlleRix.Constants;
using AlleRix.Views.Account;
using AlleRix.Views.Setting;
using AlleRix.Views.Statements;

namespace AlleRix;

/// <summary>
/// The app's shell: the sign-in pages, the signed-in tabs and the state of the signed-in session.
/// </summary>
public partial class AppShell : Shell
{
    /// <summary>
    /// The configurations loaded before sign-in (contact-us details) and after it.
    /// </summary>
    public class MobileConfigurations
    {
        public ContactUsDetails Unauthenticated { get; set; }
        public AuthenticatedConfiguration Authenticated { get; set; }
    }

    public static new AppShell Current => (AppShell)Shell.Current;
    public static User CurrentUser { get; set; }
    public static List<CustomerAccount> CustomerAccounts { get; set; } = new();
    public static List<Site> SelectedAccountSites { get; set; } = new();
    public static MobileConfigurations MobileConfiguration { get; private set; } = new();
    public static bool IsAuthenticated { get; set; }
    public static bool HasSessionExpired { get; set; }
    public static bool HidePopup { get; set; }
    public static string LanguageCode { get; set; }

    public AppShell()
    {
        InitializeComponent();
        LanguageCode = AppResources.Culture?.Name;
        Routing.RegisterRoute("LoginPage/forgotpassword", typeof(ForgotPasswordPage));
        Routing.RegisterRoute("home/statementlist", typeof(StatementsListPage));
        Routing.RegisterRoute("home/managelinkedaccounts", typeof(ManageLinkedAccounts));
        Routing.RegisterRoute("home/paylinkedaccounts", typeof(Views.Payment.PayLinkedAccountPage));
        Routing.RegisterRoute("settings/profile", typeof(MyProfilePage));
        Routing.RegisterRoute("settings/changepassword", typeof(ChangePasswordPage));
        Routing.RegisterRoute("settings/managelinkedaccounts", typeof(ManageLinkedAccounts));
        Routing.RegisterRoute("settings/contactus", typeof(ContactUsPage));

        // A shell rebuilt while signed in (a new language) stays in the signed-in app; otherwise a
        // saved fingerprint sign-in opens the welcome-back page.
        if (IsAuthenticated)
        {
            CurrentItem = signedInTabs;
        }
        else if (SecureStorage.Default.GetAsync("biometric_enabled").Result == "True"
            && !string.IsNullOrEmpty(SecureStorage.Default.GetAsync("biometric_partycode").Result))
        {
            CurrentItem = loggedInItem;
        }
    }

    public static BaseModel CurrentBaseModel()
    {
        return new BaseModel
        {
            DeviceID = Settings.DeviceReference,
            LanguageCode = LanguageCode,
            BrandCode = APIConstants.BrandCode,
            PartyId = Settings.SelectedId
        };
    }

    public static BaseModelNew CurrentBaseModelNew(string mode)
    {
        var mapper = new MapperConfiguration(cfg => cfg.CreateMap<BaseModel, BaseModelNew>()).CreateMapper();
        var model = mapper.Map<BaseModelNew>(CurrentBaseModel());
        model.Mode = mode;
        return model;
    }

    /// <summary>
    /// The request that signs in again with a saved access token.
    /// </summary>
    public static Tokens GetAuthRequestToken(string authToken)
    {
        var mapper = new MapperConfiguration(cfg => cfg.CreateMap<BaseModel, Tokens>()).CreateMapper();
        var tokens = mapper.Map<Tokens>(CurrentBaseModel());
        tokens.AccessToken = authToken;
        tokens.AppVersion = AppInfo.Current.VersionString;
        return tokens;
    }

    public static string GetCurrencyFormat()
    {
        return MobileConfiguration.Authenticated?.CurrencyFormat ?? "N2";
    }

    /// <summary>
    /// Runs the action when the device is online; otherwise shows the no-connection notice.
    /// </summary>
    public static async Task ExecuteIfConnected(Func<Task> action)
    {
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
            await action();
        else
            Utils.ShowSnackBar(AppResources.NoInternetConnectionText, AppConstants.ToastTimeSpan, ToastNotificationType.Error);
    }

    /// <summary>
    /// Loads what the pages after sign-in read: the accounts, their sites, the configuration and
    /// the linked accounts, and forgets the last user's billing contact name.
    /// </summary>
    public async Task OnSuccessfulLogin()
    {
        Settings.BillingContactName = string.Empty;
        var accountManager = new CustomerAccountApiManager();
        var model = CurrentBaseModel();
        CustomerAccounts = (await accountManager.GetCustomerAccounts(model))?.ToList() ?? new();
        SelectedAccountSites = (await accountManager.GetCustomerSiteLists(model))?.ToList() ?? new();
        MobileConfiguration.Authenticated = await new ConfigurationApiManager().GetAuthenticatedMobileConfigurationData(APIConstants.BrandCode);
        Settings.SelectedAccount = CustomerAccounts.Find(x => x.AccountId.ToString() == Settings.SelectedId)?.AccountNo ?? string.Empty;
        await new AlleRix.ViewModels.ManageLinkedAccountsViewModel().GetLinkedAccounts();
    }

    /// <summary>
    /// Signs out on the server, forgets the tokens and the saved fingerprint sign-in, and returns
    /// to sign-in.
    /// </summary>
    public async Task Logout()
    {
        await new CustomerUsersApiManager().Logout(CurrentBaseModel());
        SecureStorage.Default.Remove("access_token");
        SecureStorage.Default.Remove("refresh_token");
        ForgetBiometrics();
        IsAuthenticated = false;
        HidePopup = false;
        Application.Current.MainPage = new AppShell();
    }

    public async Task LoginWithAnotherAccount()
    {
        ForgetBiometrics();
        await GoToAsync("//LoginPage");
    }

    private static void ForgetBiometrics()
    {
        foreach (var key in new[] { "biometric_enabled", "biometric_partyid", "biometric_partycode", "auth_token" })
            SecureStorage.Default.Remove(key);
    }
}
