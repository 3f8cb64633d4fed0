/*
 * Shows the signed-in customer's dashboard. When the page loads it may offer a biometric sign-in
 * popup, and each time it appears it waits a fixed delay, then, if connected, fetches dashboard
 * details and fills the labels, a one-slice chart and a premium message. The fetched invoice id is
 * kept in InvoiceID for a later invoice tap. The popup's buttons write flags to secure storage and
 * set AppShell.HidePopup, which OnLoaded checks before offering the popup again. The back button
 * asks to log off, and the remaining tap handlers navigate by Shell route.
 */
using System.Globalization;
using AutoMapper;
using Plugin.Fingerprint;
using Syncfusion.Maui.Charts;
using Tally.Engage.Models;
using Tally.Engage.Models.Customer;
using AlleRix.Constants;
using AlleRix.Managers;
using AlleRix.Resources.Languages;
using static Microsoft.Maui.Controls.Brush;
using static Plugin.Fingerprint.CrossFingerprint;
using static AlleRix.Utils;

namespace AlleRix.Views.Home;

public partial class DashboardPage : ContentPage
{
    /// <summary>
    /// Rebuilt on every fetch with exactly one entry and then bound to amtChart.
    /// </summary>
    public List<Data> DataList { get; set; }
    /// <summary>
    /// The one teal brush is passed to the chart as its palette, so its single slice is drawn in
    /// that colour.
    /// </summary>
    public List<Brush> CustomBrushes { get; set; }
    private long invoiceID;
    /// <summary>
    /// Set from the dashboard response and raises OnPropertyChanged so bindings see the new id;
    /// OnInvoiceTapped downloads only when it is above zero.
    /// </summary>
    public long InvoiceID
    {
        get => invoiceID;
        set
        {
            invoiceID = value;
            OnPropertyChanged(nameof(InvoiceID));
        }
    }
    private readonly CustomerAccountApiManager _apiManager = new();
    public DashboardPage()
    {
        InitializeComponent();
        // Both popup templates are assigned here, before the Loaded handler can call Show.
        alertWithIcon.ContentTemplate = new DataTemplate(new BiometricOfferContent().LoadDataTemplate);
        alertWithIcon.FooterTemplate = new DataTemplate(LoadDataTemplate);
        Loaded += OnLoaded;
        CustomBrushes = new List<Brush> { new SolidColorBrush(Color.FromRgb(0, 166, 182)) };
    }
    private async void OnLoaded(object sender, EventArgs e)
    {
        try
        {
            if (!AppShell.HidePopup)
            {
                var isAvailable = await Current.IsAvailableAsync(false);
                var biometricEnabled = await SecureStorage.Default.GetAsync("biometric_enabled");
                // Any stored value, "True" or "False", counts as already answered, so the offer
                // appears only when the key is absent and the device reports biometrics available.
                var bioConfirmation = biometricEnabled != null;
                if (isAvailable && !bioConfirmation)
                    alertWithIcon.Show();
            }
        }
        catch (Exception ex) { Utils.LogError(ex, GetType().Name); }
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await Task.Delay(AppConstants.PageAppearingDelay);
        await GetDashboardItems();
    }
    private async Task GetDashboardItems()
    {
        await AppShell.ExecuteIfConnected(async () =>
        {
            try
            {
                DataList = new List<Data>();
                var tmpStringBuilder = new System.Text.StringBuilder();
                // Account ids are compared as strings against Settings.SelectedId; Find gives null
                // when nothing matches, and the name then falls back to the current user's.
                var lastAccount = AppShell.CustomerAccounts.Count > 0 ? AppShell.CustomerAccounts.Find(x => x.AccountId.ToString() == Settings.SelectedId) : null;
                string accountName = lastAccount != null ? lastAccount.AccountName : AppShell.CurrentUser?.AccountName;
                // The number falls back in order: the matched account's number, then
                // Settings.SelectedAccount, then the user's party code, then an empty string.
                string accountNumber = lastAccount != null ? lastAccount.AccountNo : !string.IsNullOrEmpty(Settings.SelectedAccount) ? Settings.SelectedAccount : !string.IsNullOrEmpty(AppShell.CurrentUser?.PartyCode) ? AppShell.CurrentUser?.PartyCode : string.Empty;
                lblViewNumberOfLinkedAccounts.Text = string.Format(AppResources.NumberOfLinkedAccountsText, Settings.NumberOfLinkedAccounts);
                // The mapper copies same-named properties of the base model into the premium
                // request, and it is built anew on every fetch.
                var mapper = new MapperConfiguration(cfg => { cfg.CreateMap<BaseModel, PremiumFeeRequest>(); }).CreateMapper();
                var baseModel = AppShell.CurrentBaseModel();
                var preFeeModel = mapper.Map<PremiumFeeRequest>(baseModel);
                var request = new DashBoardRequest()
                {
                    BaseDetails = baseModel,
                    PremiumRequest = preFeeModel
                };
                // Any exception from here on, such as a missing InvoiceDetails or PremiumDetails,
                // goes to the catch below, which logs it and leaves the remaining labels
                // unchanged.
                var dashBoardDetails = await _apiManager.GetDashboardDetails(request);
                var currentInvoice = dashBoardDetails.InvoiceDetails;
                InvoiceID = currentInvoice.Id;
                lblAccountNameValue.Text = accountName;
                if (!string.IsNullOrEmpty(accountNumber))
                {
                    // The builder is still empty at this point, so the label reads
                    // "<AccountNumberText> - <number>"; it is cleared afterwards so later use
                    // starts empty.
                    lblAccountNumberValue.Text = tmpStringBuilder.AppendFormat("{0} - {1}", AppResources.AccountNumberText, accountNumber).ToString();
                }
                upperShimmer.IsActive = false;
                tmpStringBuilder.Clear();
                if (Settings.NumberOfLinkedAccounts == 0)
                {
                    // With no linked accounts, the chart shows this invoice's balance clamped at
                    // zero: "-12.50" becomes 0, while "40" stays 40.
                    var itemValue = Convert.ToDecimal(currentInvoice.TotalBalance, AppConstants.EnforcedCulture) > 0 ? Convert.ToDecimal(currentInvoice.TotalBalance, AppConstants.EnforcedCulture) : 0;
                    DataList.Add(new Data { Account = accountNumber ?? "", Amount = itemValue });
                }
                else
                {
                    // With linked accounts, the chart instead shows the stored total due across
                    // all accounts, also clamped at zero.
                    var totalAccDue = SafeParseAmount(Settings.TotalAccountDue);
                    var itemValue = totalAccDue > 0 ? totalAccDue : 0;
                    DataList.Add(new Data { Account = accountNumber ?? "", Amount = itemValue });
                }
                amtChart.ItemsSource = DataList;
                amtChart.PaletteBrushes = CustomBrushes;
                lblAmountDueHeading.Text = AppResources.AllAccountsDueText;
                lblAmountDueValue.Text = Settings.TotalAccountDue;
                // A parsable balance is trimmed to at most two decimals, so "40.500" shows as
                // "40.5" and "40" as "40"; otherwise the raw text is shown.
                lblThisAccountDueValue.Text = decimal.TryParse(currentInvoice.TotalBalance, NumberStyles.Number, AppConstants.EnforcedCulture, out decimal balAmt) ? balAmt.ToString("0.##") : currentInvoice.TotalBalance;
                // Uses the same linked-account test as the chart branch above, so the chart and
                // the labels stay consistent.
                ManageAccountsDueLabelsVisibility();
                if (currentInvoice.InvoiceDate != null)
                {
                    tmpStringBuilder.Clear();
                    var invoiceDate = Convert.ToDateTime(currentInvoice.InvoiceDate, CultureInfo.GetCultureInfo("en-GB"));
                }
                if (currentInvoice.InvoiceDueDate != null)
                {
                    tmpStringBuilder.Clear();
                    var invoiceDueDate = Convert.ToDateTime(currentInvoice.InvoiceDueDate, CultureInfo.GetCultureInfo("en-GB"));
                }
                tmpStringBuilder.Clear();
                // The first "<a" … "</a>" span is replaced by the localised pay text in bold, with
                // the surrounding text kept in red: "Pay <a href=x>here</a> soon" becomes "Pay " +
                // bold text + " soon". Adding 4 skips the length of "</a>".
                var premiumDueMessage = dashBoardDetails.PremiumDetails.DisconnectionMessage;
                if (!string.IsNullOrEmpty(premiumDueMessage))
                {
                    int startIndex = premiumDueMessage.IndexOf("<a");
                    int endIndex = premiumDueMessage.IndexOf("</a>");
                    // If either marker is missing, the label keeps whatever text it had before.
                    if (startIndex != -1 && endIndex != -1)
                    {
                        string textBeforeTag = premiumDueMessage.Substring(0, startIndex);
                        string textAfterTag = premiumDueMessage.Substring(endIndex + 4);
                        FormattedString formattedString = new FormattedString();
                        formattedString.Spans.Add(new Span { Text = textBeforeTag, TextColor = Color.FromArgb("#a94442") });
                        formattedString.Spans.Add(new Span { Text = AppResources.PaySingleAccountText, TextColor = Color.FromArgb("#a94442"), FontAttributes = FontAttributes.Bold });
                        formattedString.Spans.Add(new Span { Text = textAfterTag, TextColor = Color.FromArgb("#a94442") });
                        lblPremiumMessage.FormattedText = formattedString;
                    }
                }
                else
                    lblPremiumMessage.FormattedText = "";
            }
            catch (Exception ex) { Utils.LogError(ex, GetType().Name); }
        });
    }
    /// <summary>
    /// A single account hides the all-accounts heading and value and enlarges this account's labels
    /// (16 and 36); with linked accounts, both are shown at the smaller sizes (14 and 28).
    /// </summary>
    private void ManageAccountsDueLabelsVisibility()
    {
        if (Settings.NumberOfLinkedAccounts == 0)
        {
            lblAmountDueHeading.IsVisible = false;
            lblAmountDueValue.IsVisible = false;
            lblThisAccountDueHeading.FontSize = 16;
            lblThisAccountDueValue.FontSize = 36;
        }
        else
        {
            lblAmountDueHeading.IsVisible = true;
            lblAmountDueValue.IsVisible = true;
            lblThisAccountDueHeading.FontSize = 14;
            lblThisAccountDueValue.FontSize = 28;
        }
    }
    /// <summary>
    /// Returning true stops the default back navigation; the log-off question runs asynchronously.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        LogOffAlert();
        return true;
    }
    private async void LogOffAlert()
    {
        var result = await DisplayAlert("Log Off", "Are you sure you want to Log Off?", "Log Off", "Cancel");
        if (result)
        {
            AppShell.IsAuthenticated = false;
            // Clears the authenticated flag before replacing the whole shell, so the new AppShell
            // starts unauthenticated.
            Application.Current.MainPage = new AppShell();
        }
    }
    /// <summary>
    /// Stores the opt-in flag, the selected party id and the party code, and copies the current
    /// access token under the auth_token key, then closes the popup. HidePopup keeps it from
    /// reappearing this session.
    /// </summary>
    private async void bioEnabled_Clicked(object sender, EventArgs e)
    {
        await SecureStorage.Default.SetAsync("biometric_enabled", "True");
        await SecureStorage.Default.SetAsync("biometric_partyid", Settings.SelectedId);
        await SecureStorage.Default.SetAsync("biometric_partycode", AppShell.CurrentUser.PartyCode);
        var token = await SecureStorage.Default.GetAsync("access_token");
        await SecureStorage.Default.SetAsync("auth_token", token);
        alertWithIcon.IsOpen = false;
        AppShell.HidePopup = true;
        Utils.ShowSnackBar(AppResources.BiometricsConfirmation, AppConstants.ToastTimeSpan, ToastNotificationType.Success);
    }
    private async void bioDecline_Clicked(object sender, EventArgs e)
    {
        // Storing "False" makes later loads skip the prompt, because OnLoaded shows it only when
        // the flag is missing and fingerprint hardware is available.
        await SecureStorage.Default.SetAsync("biometric_enabled", "False");
        AppShell.HidePopup = true;
        alertWithIcon.IsOpen = false;
    }
    private async void OnInvoiceTapped(object sender, EventArgs args)
    {
        await AppShell.ExecuteIfConnected(async () =>
        {
            // A missing id and a failed download both set this flag, so either case shows the same
            // toast after the try block.
            var showAlert = false;
            try
            {
                if (InvoiceID > 0)
                    await Utils.GetSaveInvoice(InvoiceID, DocumentCategory.Invoice);
                else
                    showAlert = true;
            }
            catch (Exception ex)
            {
                showAlert = true;
                Utils.LogError(ex, GetType().Name);
            }
            if (showAlert)
                ShowNotification(AppResources.InvoiceNotFoundText, ToastNotificationType.Error);
        });
    }
    /// <summary>
    /// Routes starting with "//" are absolute, so this replaces the current navigation stack with
    /// the payment route.
    /// </summary>
    private async void OnPayNowTapped(object sender, EventArgs args)
    {
        await Shell.Current.GoToAsync("//payment");
    }
    private async void OnPayLinkedAccountsTapped(object sender, EventArgs args)
    {
        // The linked-accounts routes below all sit under the home route.
        await Shell.Current.GoToAsync("//home/paylinkedaccounts");
    }
    private async void OnbtnViewBillsPaymentsTapped(object sender, EventArgs args)
    {
        await Shell.Current.GoToAsync("//home/statementlist");
    }
    private async void OnViewAndManageLinkAccountsTapped(object sender, EventArgs args)
    {
        await Shell.Current.GoToAsync("//home/managelinkedaccounts");
    }
}
