/*
 * Loads what the current account owes, lets the user add an after-hours premium fee, and starts
 * the card payment through the server's gateway. GetPaymentInfo must run first: it fetches the
 * premium fee details, then the invoice, rewrites the invoice's balance text and makes the invoice
 * the single item of PaymentItems. UpdatePaymentMessage reads that first item and
 * PremiumFeeDetails to set the amount to pay with or without the premium. ProceedExecute sends
 * that amount through the static Pay, which PayLinkedAccountViewModel also uses. Failures in the
 * loading methods are logged to the server, not thrown.
 */
using Microsoft.Maui;
using AlleRix.Resources.Languages;
namespace AlleRix.ViewModels;

public class PaymentViewModel : BaseViewModel
{
    /// <summary>
    /// Set at the end of a GetPaymentInfo pass that got through both requests. Nothing here resets
    /// it.
    /// </summary>
    public bool _isInitialLoadComplete = false;
    public string TotalDueBalance;

    private readonly PaymentsApiManager _apiManager = new();
    private ObservableCollection<Invoice> _paymentItems;
    private PremiumFeeDetailsResponse _premiumFeeDetailsResponse;
    private string _dueAmount;
    public string _afterHoursMessage;
    public string _premiumMessage;
    public bool _isRecon = false;

    #region Properties
    /// <summary>
    /// Like the other properties below, the setter ignores an equal value, so bindings are notified
    /// only on a real change. For this collection the check compares references, not contents.
    /// </summary>
    public ObservableCollection<Invoice> PaymentItems
    {
        get => _paymentItems;
        set
        {
            if (_paymentItems == value)
                return;

            _paymentItems = value;
            OnPropertyChanged(nameof(PaymentItems));
        }
    }

    public PremiumFeeDetailsResponse PremiumFeeDetails
    {
        get => _premiumFeeDetailsResponse;
        set
        {
            if (_premiumFeeDetailsResponse == value)
                return;

            _premiumFeeDetailsResponse = value;
            OnPropertyChanged(nameof(PremiumFeeDetails));
        }
    }

    public string DueAmount
    {
        get => _dueAmount;
        set
        {
            if (_dueAmount == value)
                return;

            _dueAmount = value;
            OnPropertyChanged(nameof(DueAmount));
        }
    }

    public string DisplayReconFee
    {
        get => _displayReconFee;
        set
        {
            if (_displayReconFee == value)
                return;

            _displayReconFee = value;
            OnPropertyChanged(nameof(DisplayReconFee));
        }
    }

    public string AfterHoursMessage
    {
        get => _afterHoursMessage;
        set
        {
            if (_afterHoursMessage == value)
                return;

            _afterHoursMessage = value;
            OnPropertyChanged(nameof(AfterHoursMessage));
        }
    }

    public string PremiumMessage
    {
        get => _premiumMessage;
        set
        {
            if (_premiumMessage == value)
                return;

            _premiumMessage = value;
            OnPropertyChanged(nameof(PremiumMessage));
        }
    }


    public bool IsRecon
    {
        get => _isRecon;
        set
        {
            if (_isRecon == value)
                return;

            _isRecon = value;
            OnPropertyChanged(nameof(IsRecon));
        }
    }

    /// <summary>
    /// Starts as "N", so the recon fee message stays hidden until GetPaymentInfo receives the "Y"
    /// flag.
    /// </summary>
    public string _displayReconFee = "N";

    /// <summary>
    /// Set when the last payment request was refused; the page shows its message.
    /// </summary>
    public PaymentError Error { get; set; }

    public DateTime PayDate { get; set; }

    /// <summary>
    /// True when the after-hours option, with its premium charge, was chosen.
    /// </summary>
    public bool IsAfterHours { get; private set; }
    #endregion Properties

    #region Constructor
    public PaymentViewModel()
    {
        _paymentItems = new ObservableCollection<Invoice>();
    }
    #endregion Constructor

    #region Methods
    public async Task GetPaymentInfo()
    {
        try
        {
            await AppShell.ExecuteIfConnected(async () =>
            {
                string premium = "N";
                // Replaced with an empty response before the call, so while the request is in
                // flight, bindings see empty details rather than the previous ones.
                PremiumFeeDetails = new PremiumFeeDetailsResponse();
                var customerAccountApiManager = new Managers.CustomerAccountApiManager();
                // AutoMapper copies the base model's matching properties into the fee request. A
                // new configuration is built on every call.
                var mapperConfiguration = new MapperConfiguration(cfg =>
                {
                    cfg.CreateMap<BaseModel, PremiumFeeRequest>();
                });
                var mapper = mapperConfiguration.CreateMapper();
                var premiumFeeRequest = mapper.Map<PremiumFeeRequest>(AppShell.CurrentBaseModel());

                PremiumFeeDetails = await customerAccountApiManager.GetPremiumFee(premiumFeeRequest);
                // The "Y" flag drives both the premium flag sent with the invoice request below
                // and the after-hours message. In that message, "{0}" is replaced by the charge
                // amount, so a charge of 25 puts "25" in its place.
                if (PremiumFeeDetails.Result.DisplayPremiumFee == "Y")
                {
                    premium = "Y";
                    IsRecon = true;
                    AfterHoursMessage = AppResources.AfterHoursText.Replace("{0}", PremiumFeeDetails.Result.ChargeAmount.ToString());
                }
                else
                {
                    IsRecon = false;
                    AfterHoursMessage = "";
                }
                var paymentInfoMapperConfiguration = new MapperConfiguration(cfg =>
                {
                    cfg.CreateMap<BaseModel, Tally.Engage.Models.Payment.PaymentInfo>();
                });
                var paymentInfoMapper = paymentInfoMapperConfiguration.CreateMapper();
                var request = paymentInfoMapper.Map<Tally.Engage.Models.Payment.PaymentInfo>(AppShell.CurrentBaseModel());
                // The invoice is requested in mode "RET" with a zero amount and the premium flag
                // chosen above.
                request.Amount = "0";
                request.Mode = "RET";
                request.Premium = premium;

                var response = await _apiManager.GetPaymentInfo("RET", request);

                var invoice = response.Result;

                // These styles accept a balance written with a currency symbol, thousands
                // separators, a sign and surrounding spaces. For example, " $1,234.50 " parses to
                // 1234.50.
                var numberStyle = NumberStyles.AllowLeadingWhite
                | NumberStyles.AllowTrailingWhite
                | NumberStyles.AllowLeadingSign
                | NumberStyles.AllowTrailingSign
                | NumberStyles.AllowDecimalPoint
                | NumberStyles.AllowThousands
                | NumberStyles.AllowCurrencySymbol;

                var cultureInfo = new CultureInfo("en-US");
                decimal balance;

                // Parsed with en-US rules whatever the device culture; on parse failure balance
                // is zero, so the balance shows "0.00".
                decimal.TryParse(invoice.TotalBalance, numberStyle, cultureInfo, out balance);

                // The "n" format uses the device's current culture, so under en-US 1234.5 becomes
                // "1,234.50". Both the shown balance and the amount to pay start from this text.
                invoice.TotalBalance = balance.ToString("n");

                invoice.AmountToBePaid = balance.ToString("n");

                // Uses the linked account whose id matches Settings.SelectedId. When the list is
                // empty or has no match, the name falls back to the current user's account name,
                // or null when there is no user.
                var account = AppShell.CustomerAccounts.Count > 0 ? AppShell.CustomerAccounts.Find(x => x.AccountId.ToString() == Settings.SelectedId) : null;
                var name = account != null ? account.AccountName : AppShell.CurrentUser?.AccountName;

                invoice.AccountName = name;

                // The recon fee message is kept only when the flag is "Y" and there is text;
                // otherwise the message is blanked and the flag goes back to "N".
                if (invoice.DisplayReconFee == "Y" && !string.IsNullOrEmpty(invoice.PaymentMessage))
                {
                    DisplayReconFee = invoice.DisplayReconFee;
                }
                else
                {
                    invoice.PaymentMessage = "";
                    DisplayReconFee = "N";
                }

                // Dispatch queues the bound-property and collection updates onto the UI thread. It
                // does not wait for them, so the flag below can be set before these assignments
                // run.
                Application.Current.Dispatcher.Dispatch(async () =>
                {
                    TotalDueBalance = invoice.TotalBalance;
                    DueAmount = invoice.TotalBalance;
                    PaymentItems.Clear();
                    PaymentItems.Add(invoice);
                });

                _isInitialLoadComplete = true;
            });
        }
        catch (Exception ex)
        {
            await Utils.LogErrorToServer(ex.Message, "GetPaymentInfo");
        }
    }

    public async Task UpdatePaymentMessage(string type)
    {
        try
        {
            string message = "";
            // Needs GetPaymentInfo to have filled PaymentItems and PremiumFeeDetails first.
            // Otherwise the index or the Result access throws, and the error is only logged.
            var invoice = PaymentItems[0];
            // Convert.ToDecimal parses with the current culture, which matches the "n" text
            // written by GetPaymentInfo. For example, "1,234.50" becomes 1234.50.
            var amount = Convert.ToDecimal(invoice.TotalBalance);
            IsAfterHours = type == "After";
            // Only "After" adds the premium: with a balance of 1234.50 and a charge of 25, the
            // amount to pay becomes 1259.50. Any other type resets the amount to the plain balance
            // and clears the premium message.
            if (type == "After")
            {
                message = PremiumFeeDetails.Result.PremiumMessage;
                amount += PremiumFeeDetails.Result.ChargeAmount;
                invoice.AmountToBePaid = amount.ToString();
            }
            else
            {
                message = "";
                invoice.AmountToBePaid = amount.ToString();
            }
            Application.Current.Dispatcher.Dispatch(async () =>
            {

                PremiumMessage = message;
                DueAmount = amount.ToString();
                var item = PaymentItems[0];
                item.AmountToBePaid = invoice.AmountToBePaid;
                // Assigning through the indexer raises a Replace change on the collection. Bound
                // lists then redraw the item even though the same object is put back.
                PaymentItems[0] = item;
            });
        }
        catch (Exception ex)
        {
            await Utils.LogErrorToServer(ex.Message, "GetPaymentInfo");
        }
    }

    /// <summary>
    /// Sends the payment request for the invoice shown and opens the gateway the server hands
    /// back; a refusal is kept in Error.
    /// </summary>
    public async Task ProceedExecute()
    {
        await AppShell.ExecuteIfConnected(async () => Error = await Pay(request =>
        {
            // Both amounts come from AmountToBePaid, which already includes the premium after
            // UpdatePaymentMessage("After").
            request.Amount = PaymentItems[0].AmountToBePaid;
            request.TotalAmount = PaymentItems[0].AmountToBePaid;
            if (IsAfterHours)
            {
                request.Premium = "Y";
                // The fee is written with a dot and two decimals whatever the device culture, so
                // 25 becomes "25.00".
                request.PremiumFee = PremiumFeeDetails.Result.ChargeAmount.ToString("0.00", CultureInfo.InvariantCulture);
            }
        }));
    }

    /// <summary>
    /// Maps the base model to a payment request as the other requests are mapped, lets the caller
    /// fill in what is paid, sends it and opens the gateway the server hands back. Gives the
    /// refusal, or null.
    /// </summary>
    internal static async Task<PaymentError> Pay(Action<PaymentRequest> fill)
    {
        // A new mapper is built on each call and copies the matching fields of the current base
        // model into the request.
        var mapper = new MapperConfiguration(cfg => cfg.CreateMap<BaseModel, PaymentRequest>()).CreateMapper();
        var request = mapper.Map<PaymentRequest>(AppShell.CurrentBaseModel());
        request.Action = PaymentAction.Request;
        request.Source = Source.Mobile;
        // fill runs after the defaults are set, so a caller may also override Action or Source,
        // not just add the amounts.
        fill(request);

        // Always sends to the CCAvenue gateway with the mobile source.
        var response = await new PaymentsApiManager().ProcessPaymentRequest(Gateway.CCAvenue, Source.Mobile, request);
        // A missing response or an empty FormUrl counts as a refusal. The server's message is used
        // when present; otherwise the generic exception text from the resources is used.
        if (string.IsNullOrEmpty(response?.FormUrl))
            return new PaymentError { ErrorMessage = response?.Message ?? AppResources.ExceptionDesc };
        // On success the form opens in the system's preferred browser, and the null return tells
        // the caller there is no error.
        await Browser.Default.OpenAsync(response.FormUrl, BrowserLaunchMode.SystemPreferred);
        return null;
    }
    #endregion Methods
}

/// <summary>
/// A payment request the server refused.
/// </summary>
public class PaymentError
{
    public string ErrorMessage { get; set; }
}
