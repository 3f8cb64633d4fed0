/*
 * Loads the linked accounts for payment, keeps a total of the amounts on the checked rows, and
 * submits one combined payment for them. GetLinkedAccounts fills LinkedAccounts with every row
 * checked and set to its full amount, then sets TotalAmountToPay and TotalDueBalance.
 * UpdateTotalAmountToPay recomputes the display total from each row's current IsSelected and
 * AmountToPay. ProceedExecute builds its request from the same rows through the shared
 * PaymentViewModel.Pay and keeps any refusal in Error.
 */
namespace AlleRix.ViewModels;
using System.Windows.Input;
using AlleRix.Models;

partial class PayLinkedAccountViewModel : BaseViewModel
{
    [ObservableProperty]
    public ObservableCollection<PayLinkedAccountModel> linkedAccounts;
    [ObservableProperty]
    public string totalAmountToPay;
    [ObservableProperty]
    public bool isShowSelectAll;
    [ObservableProperty]
    public bool isLoading;
    public string TotalDueBalance = "0";
    public ICommand LoadAccountsCommand { get; }

    /// <summary>
    /// Set when the last payment request was refused; the page shows its message.
    /// </summary>
    public PaymentError Error { get; set; }

    public PayLinkedAccountViewModel()
    {
        totalAmountToPay = "";
        linkedAccounts = new();

        LoadAccountsCommand = new Command(async () =>
        {
            await GetLinkedAccounts();
        });
    }

    public async Task GetLinkedAccounts()
    {
        try
        {
            IsLoading = true;
            await AppShell.ExecuteIfConnected(async () =>
             {
                 var customerAccountApiManager = new Managers.CustomerAccountApiManager();

                 var result = await customerAccountApiManager.GetLinkedAccounts(AppShell.CurrentBaseModelNew("PAYMENTS"));
                 if (result.ResultCode == "SUCCESS")
                 {
                     // The list is cleared only on a successful response, so a failed one keeps
                     // whatever rows were loaded before.
                     LinkedAccounts.Clear();
                     if (result.ResultMsg.LinkedAccounts.Account.Count() > 0)
                     {
                         // The select-all control is shown only when there is at least one row to
                         // select.
                         IsShowSelectAll = true;
                         double totalPayableAmount = 0;
                         foreach (var account in result.ResultMsg.LinkedAccounts.Account)
                         {
                             var accountModel = new PayLinkedAccountModel
                             {
                                 AccNumber = account.AccountNumber.ToString(),
                                 AccountId = account.AccountId.ToString(),
                                 SupplyAddress = account.SupplyAddress,
                                 AccountTypeWithSiteStatus = account.AccountType + " - " + account.SiteStatus,
                                 TotalOutstanding = account.TotalOutstanding.ToString(),
                                 IsSelected = true,
                                 AmountToPay = account.TotalAmount.ToString()
                             };
                             // The running sum is rounded to two places at each step, which keeps
                             // double addition leftovers out of the total. For example, 100.25 and
                             // 49.5 give 149.75, shown as "149.75 AED".
                             totalPayableAmount = Math.Round(totalPayableAmount + account.TotalAmount, 2);
                             LinkedAccounts.Add(accountModel);
                         }
                         // TotalDueBalance uses default double formatting in the current culture.
                         // GetTotalAmountToPay instead writes fixed two-decimal invariant text, so
                         // the two strings can differ for the same amount.
                         TotalDueBalance = totalPayableAmount.ToString();
                         TotalAmountToPay = totalPayableAmount.ToString() + " AED";
                     }
                     else
                     {
                         IsShowSelectAll = false;
                         TotalDueBalance = "0";
                         TotalAmountToPay = "";
                     }
                     // When the response has no accounts this stores "0".
                     Settings.TotalAccountDue = TotalDueBalance;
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

    public void UpdateTotalAmountToPay()
    {
        // Reads the rows as they are now. It has to run after a row's IsSelected or AmountToPay
        // changes for the display to match what ProceedExecute will send.
        TotalAmountToPay = GetTotalAmountToPay() + " AED";
    }

    /// <summary>
    /// Sends one payment for the checked accounts and opens the gateway the server hands back; a
    /// refusal is kept in Error.
    /// </summary>
    public async Task ProceedExecute()
    {
        await AppShell.ExecuteIfConnected(async () => Error = await PaymentViewModel.Pay(request =>
        {
            // Marks the payment as multi-account. Accounts gets one entry per checked row, with
            // the row's AccountId as LinkedPartyId and its AmountToPay as Amount, and TotalAmount
            // is the sum of those amounts.
            request.MultiPay = "Y";
            request.TotalAmount = GetTotalAmountToPay();
            request.SubmissionFields = new SubmissionFields
            {
                Parameters = new Parameters
                {
                    Accounts = new Accounts
                    {
                        Account = LinkedAccounts.Where(a => a.IsSelected)
                            .Select(a => new PaymentRequestAccount { LinkedPartyId = a.AccountId, Amount = a.AmountToPay }).ToList()
                    }
                }
            };
        }));
    }

    /// <summary>
    /// Sums AmountToPay over the checked rows through Utils.SafeParseAmount and formats the result
    /// with two decimals and a dot. For example, 100.25 and 49.5 give "149.75", and no checked rows
    /// give "0.00".
    /// </summary>
    private string GetTotalAmountToPay()
    {
        var selectedAccounts = LinkedAccounts.Where(a => a.IsSelected).ToList();

        if (selectedAccounts.Count == 0)
            return "0.00";

        return selectedAccounts.Sum(a => Utils.SafeParseAmount(a.AmountToPay))
                               .ToString("F2", System.Globalization.CultureInfo.InvariantCulture) ?? "0.00";
    }
}
