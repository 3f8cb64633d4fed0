/*
 * Loads the accounts linked to the current customer into a bindable list, and links or unlinks
 * accounts through CustomerAccountApiManager. GetLinkedAccounts, started by LoadAccountsCommand,
 * fills LinkedAccounts and writes the linked-account count and total due into Settings.
 * LinkAccount and DeLinkAccount each send one request keyed by Settings.SelectedId and hand the
 * server response back to the caller. GetAccountNumberById reads from LinkedAccounts, so it finds
 * nothing until a load has filled the list. Each network call runs through
 * AppShell.ExecuteIfConnected, and exceptions are logged to the server rather than thrown.
 */
namespace AlleRix.ViewModels;

public partial class ManageLinkedAccountsViewModel : BaseViewModel
{
    [ObservableProperty]
    public ObservableCollection<AccountModel> linkedAccounts;
    [ObservableProperty]
    public bool isLoading;

    public ICommand LoadAccountsCommand { get; }

    public ManageLinkedAccountsViewModel()
    {
        linkedAccounts = new ObservableCollection<AccountModel>();
        // The command wraps GetLinkedAccounts. Executing an ICommand does not await the async
        // lambda, so callers that must wait for the load should call the method directly.
        LoadAccountsCommand = new Command(async () =>
        {
            await GetLinkedAccounts();
        });
    }

    public async Task GetLinkedAccounts()
    {
        try
        {
            // IsLoading stays true for the whole call and is reset in finally, so it returns to
            // false even when the request throws.
            IsLoading = true;

            await AppShell.ExecuteIfConnected(async () =>
             {
                 var customerAccountApiManager = new Managers.CustomerAccountApiManager();

                 var result = await customerAccountApiManager.GetLinkedAccounts(AppShell.CurrentBaseModelNew("REPORT"));
                 // The list is cleared before the result code is checked, so a failed response
                 // leaves it empty instead of showing earlier rows.
                 LinkedAccounts.Clear();
                 if (result.ResultCode == "SUCCESS")
                 {
                     if (result.ResultMsg.LinkedAccounts.Account.Count() > 0)
                     {
                         foreach (var account in result.ResultMsg.LinkedAccounts.Account)
                         {
                             // Each server account becomes a display row. For example, an
                             // outstanding 125.5 shows as "125.5 AED". The row whose account id
                             // equals Settings.SelectedId gets IsEnabled false.
                             var accountModel = new AccountModel
                             {
                                 AccNumber = account.AccountNumber.ToString(),
                                 AccountId = account.AccountId.ToString(),
                                 SupplyAddress = account.SupplyAddress,
                                 AccountTypeWithSiteStatus = account.AccountType + " - " + account.SiteStatus,
                                 TotalOutstanding = account.TotalOutstanding.ToString() + " AED",
                                 IsEnabled = account.AccountId.ToString() != Settings.SelectedId
                             };
                             LinkedAccounts.Add(accountModel);
                         }
                     }
                     // These totals come from the response summary, not from counting or summing
                     // the rows built above.
                     Settings.NumberOfLinkedAccounts = (int)result.ResultMsg.LinkedAccounts.NumLinkedAccounts;
                     Settings.TotalAccountDue = result.ResultMsg.LinkedAccounts.TotalOutstanding.ToString();
                 }
                 else
                 {
                     Settings.NumberOfLinkedAccounts = 0;
                     Settings.TotalAccountDue = "0";
                 }
             });
        }
        catch (Exception ex)
        {
            await Utils.LogErrorToServer(ex.Message, "LinkAccount");
        }
        finally
        {
            IsLoading = false;
        }
    }

    public async Task<AccountResponse> LinkAccount(string accountNumber)
    {
        // Stays null when the call throws or when the lambda never assigns it, so callers must
        // check for null before reading the response.
        AccountResponse response = null;
        try
        {
            await AppShell.ExecuteIfConnected(async () =>
             {
                 var customerAccountApiManager = new Managers.CustomerAccountApiManager();

                 var baseModel = AppShell.CurrentBaseModel();
                 // Settings.SelectedId is sent as the party that the new account is linked to, and
                 // the given account number is sent as its party code.
                 var request = new LinkAccountRequest
                 {
                     DeviceID = baseModel.DeviceID,
                     LanguageCode = baseModel.LanguageCode,
                     BrandCode = baseModel.BrandCode,
                     LinkPartyID = Settings.SelectedId,
                     PartyCode = accountNumber
                 };
                 response = await customerAccountApiManager.LinkAccount(request);
             });
        }
        catch (Exception ex)
        {
            await Utils.LogErrorToServer(ex.Message, "LinkAccount");
        }
        return response;
    }

    public async Task<AccountResponse> DeLinkAccount(string delinkPartyID)
    {
        AccountResponse response = null;
        try
        {
            await AppShell.ExecuteIfConnected(async () =>
             {
                 var customerAccountApiManager = new Managers.CustomerAccountApiManager();

                 var baseModel = AppShell.CurrentBaseModel();
                 var request = new DelinkAccountRequest
                 {
                     DeviceID = baseModel.DeviceID,
                     LanguageCode = baseModel.LanguageCode,
                     BrandCode = baseModel.BrandCode,
                     PartyId = Settings.SelectedId,
                 };
                 // The request holds a list of accounts to unlink, but this method always sends
                 // exactly one entry, built from delinkPartyID.
                 DelinkedAccount account = new DelinkedAccount();
                 account.DelinkPartyID = delinkPartyID;
                 var delinkAccountsList = new List<DelinkedAccount>();
                 delinkAccountsList.Add(account);
                 var delinkedAccounts = new DelinkedAccounts()
                 {
                     DelinkedAccount = delinkAccountsList
                 };

                 request.DelinkedAccounts = delinkedAccounts;

                 response = await customerAccountApiManager.DeLinkAccount(request);
             });
        }
        catch (Exception ex)
        {
            await Utils.LogErrorToServer(ex.Message, "DeLinkAccount");
        }
        return response;
    }

    public string GetAccountNumberById(string accountId)
    {
        var account = LinkedAccounts.FirstOrDefault(a => a.AccountId == accountId);
        // Gives an empty string, not null, when no loaded row has that AccountId.
        return account?.AccNumber ?? "";
    }
}
