/*
 * Runs a page where a signed-in resident requests a no-objection certificate and can enter bank
 * transfer (EFT) details. Each time the page appears it loads the contact email, a day limit, the
 * bank list and the billing contact name, then asks the server whether a certificate already
 * exists or was already requested, which locks the move-out date and disables the request button.
 * Submitting refreshes every validator, checks them through ValidateFields and runs UpdateContact
 * while the button shows a spinner. A separate flow opens a survey in a pushed web page and pops
 * it once the browser reaches the stored submit address.
 */
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using AlleRix.Constants;
using AlleRix.Managers;
using AlleRix.Resources.Languages;
using Tally.Engage.Models;
using Tally.Engage.Models.NOC;
using CommunityToolkit.Maui.Core.Extensions;
using Tally.Engage.Models.Core;

namespace AlleRix.Views.RequestNOC;

public partial class RequestNOC : ContentPage
{
    /// <summary>
    /// Set by ProcessVOC and read by OnVocViewNavigated to spot the survey's completion address.
    /// </summary>
    public string submitURL { get; set; }
    /// <summary>
    /// Parsed from the "MOMAXDAYS" system parameter in OnAppearing; its sign picks the move-out
    /// window in GetMinMoveOutDate and GetMaxMoveOutDate.
    /// </summary>
    public int RequestNOCMaxDays;
    public int FileLimitInMB;
    WebView vocView;

    public ObservableCollection<LookupValueDisplay> BankList { get; set; }

    public RequestNOC()
    {
        InitializeComponent();
        // Wired once here rather than in OnAppearing, so repeated appearances do not stack extra
        // submit handlers.
        btnRequestNOC.Clicked += SubmitForm;
    }
    private readonly NOCApiManager _apiManager = new();

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await AppShell.ExecuteIfConnected(async () =>
        {
            try
            {
                // Steps run in order and any exception is logged, skipping every later step; for
                // example, a non-integer day limit leaves the bank picker empty.
                txtEmail.Text = AppShell.CurrentUser.Email;
                SystemApiManager systemApiManager = new SystemApiManager();
                SystemParameter maxDays = await systemApiManager.GetSystemParameter("MOMAXDAYS");
                RequestNOCMaxDays = int.Parse(maxDays.Value.ToString());
                switchIsDateSet.IsToggled = true;
                LookupApiManager lookupApiManager = new LookupApiManager();
                IEnumerable<LookupValueDisplay> result = await lookupApiManager.GetLookupDetails(AppConstants.LookupCodes.Banks);
                BankList = result.ToObservableCollection();
                pickerEFTBankName.ItemsSource = BankList;
                // The beneficiary validator compares the entered name against the account's
                // billing contact, which the approval switch can override.
                EFTBeneficiaryIsBillingValidator.CompareValue = await GetBillingContactName();
                // Runs last so its date and button state override the defaults set above.
                await ValidateNOCExpiryDate();
            }
            catch (Exception ex)
            {
                Utils.LogError(ex, GetType().Name);
            }
        });
    }

    public async Task ValidateNOCExpiryDate()
    {
        // The date starts as today and locked; only the server result below can change it.
        dpMoveOutDate.Date = DateTime.Today;
        dpMoveOutDate.IsEnabled = false;
        NOCApiManager nocApiManager = new NOCApiManager();
        // Disabled during the call so no request can be sent before the existing status is known.
        btnRequestNOC.IsEnabled = false;
        NOCExpiryDetailsResponse results = await nocApiManager.ValidateNOCExpiryDate(Settings.SelectedId);
        btnRequestNOC.IsEnabled = true;
        if (!(results.ResponseMessage is null))
        {
            NOCExpiryDetails nocValidResult = results.Result;
            if (results.ResponseMessage.MessageType == ResponseMessageType.Success)
            {
                if (nocValidResult.NOCValid == "Y" && !string.IsNullOrEmpty(nocValidResult.NOCExpiryDate))
                {
                    btnRequestNOC.IsEnabled = false;

                    // The reformat-and-reparse below drops the time part, so a value of 14:30:00
                    // becomes midnight of the same calendar day.
                    DateTime dt = DateTime.ParseExact(nocValidResult.NOCExpiryDate, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                    DateTime dateOnly = DateTime.ParseExact(dt.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), "dd/MM/yyyy", CultureInfo.GetCultureInfo("en-GB"));

                    dpMoveOutDate.Date = dateOnly;
                    lNOCDate.Text = AppResources.NOCExpiryText;

                }
                // Checked after the expiry branch, so when both dates are present the request date
                // and its label win.
                if (!string.IsNullOrEmpty(nocValidResult.NOCRequestDate))
                {
                    btnRequestNOC.IsEnabled = false;

                    DateTime dt = DateTime.ParseExact(nocValidResult.NOCRequestDate, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

                    DateTime dateOnly = DateTime.ParseExact(dt.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture), "dd/MM/yyyy", CultureInfo.GetCultureInfo("en-GB"));

                    dpMoveOutDate.Date = dateOnly;
                    lNOCDate.Text = AppResources.NOCDateText;
                }
                
            }
            else
            {
                // A non-success reply keeps the date at today and the button enabled, changing
                // only the label.
                lNOCDate.Text = AppResources.NOCDateText;
            }
        }
    }
    DateTime GetMinMoveOutDate()
    {
        // With a positive limit N the window runs from today to today plus N, for example today to
        // today plus 30 for N = 30.
        if (RequestNOCMaxDays > 0)
        {
            return DateTime.Now.Date;
        }

        // A zero or negative limit moves the start into the past: for N = -5 the window is today
        // minus 5 days up to today.
        return DateTime.Now.AddDays(RequestNOCMaxDays).Date;
    }

    DateTime GetMaxMoveOutDate()
    {
        if (RequestNOCMaxDays > 0)
        {
            return DateTime.Now.AddDays(RequestNOCMaxDays).Date;
        }

        return DateTime.Now.Date;
    }
    public async Task<string> GetBillingContactName()
    {
        // The first contact flagged for billing is cached in Settings until the next sign-in, so
        // later calls skip the lookup; a null result is not cached and the lookup runs again next
        // time.
        if (string.IsNullOrEmpty(Settings.BillingContactName))
        {
            CustomerAccountApiManager custApiManager = new();
            var contactList = await custApiManager.GetCustContacts(AppShell.CurrentBaseModel());
            Settings.BillingContactName = contactList?.FirstOrDefault(c => c.HasBilling)?.Name;
        }
        return Settings.BillingContactName;
    }

    public bool ValidateFields
    {
        get
        {
            // The date switch and both email checks are always required; EFT opt-out skips all
            // bank checks.
            if (switchIsDateSet.IsToggled && RequiredEmailAddressValidator.IsValid && EmailValidator.IsValid)
            {
                if (!switchEFTOptOut.IsToggled)
                {
                    // Beneficiary, IBAN presence and format, and bank name must all pass, and the
                    // beneficiary must match billing unless the approval switch is on.
                    if (RequiredEFTBeneficiaryValidator.IsValid && (EFTBeneficiaryIsBillingValidator.IsValid || switchEFTBeneficiaryApproved.IsToggled) &&
                    RequiredEFTIBAN.IsValid && EFTIBANMaskValidator.IsValid && RequiredEFTBankNameValidator.IsValid)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
    }

    public void OnBeneficiaryApprovedChange(object sender, ToggledEventArgs e)
    {
        try
        {
            // The cast requires a Switch sender; RefreshValidations passes the approval switch
            // with null event args for this reason.
            EFTBeneficiaryIsBillingValidator.ForceValid = ((Microsoft.Maui.Controls.Switch)sender).IsToggled;
            EFTBeneficiaryIsBillingValidator.RefreshValidation();
        }
        catch (Exception ex)
        {

            Utils.LogError(ex, GetType().Name, " Error OnBeneficiaryApprovedChange ");
        }
    }
    public async void OnOptOutSwitchChange(object sender, ToggledEventArgs e)
    {
        try
        {
            if (switchEFTOptOut.IsToggled)
            {
                // Fades out over 500 ms before hiding, so the animation is visible.
                await EFTFieldsStack.FadeTo(0, 500);
                EFTFieldsStack.IsVisible = false;
            }
            else
            {
                // Made visible first, because a hidden stack would fade in unseen.
                EFTFieldsStack.IsVisible = true;
                await EFTFieldsStack.FadeTo(1, 500);
            }
        }
        catch (Exception ex)
        {
            Utils.LogError(ex, GetType().Name, " Error OnOptOutSwitchChange ");
        }
    }

    private async void SubmitForm(object sender, EventArgs e)
    {
        // Untouched fields' validators still report valid until refreshed.
        RefreshValidations();
        if (ValidateFields)
        {
            OnIsBusy(true);
            // The busy state is shown before the connectivity check runs, and cleared after it.
            await Task.Delay(1000);

            await AppShell.ExecuteIfConnected(async () =>
            {
                await UpdateContact();
            });
            OnIsBusy(false);

        }
        else
        {
            // Repeats the refresh on failure so the messages reflect the latest input.
            RefreshValidations();
        }
    }

    private async Task ProcessVOC(VOCDetailsResponse vocDetails)
    {
        // Stored before navigation so the Navigated handler has an address to match.
        submitURL = vocDetails.Result.SubmitURL;
        // The name, unit and project are escaped, so spaces, ampersands or equals signs in them
        // stay inside their own values.
        var html = new Uri(vocDetails.Result.VOCURL + "?id=" +
            vocDetails.Result.PartyId +
            "&type=2" +
            "&name=" + Uri.EscapeDataString(vocDetails.Result.PartyName ?? "") +
            "&acc=" + vocDetails.Result.PartyId +
            "&unit=" + Uri.EscapeDataString(vocDetails.Result.UnitNumber ?? "") +
            "&proj=" + Uri.EscapeDataString(vocDetails.Result.Project ?? "") +
            "&tran=3",
            UriKind.Absolute);

        // Kept in a field with its Navigated handler attached, so each page load, including
        // redirects, is checked for completion.
        vocView = new WebView()
        {
            Source = html,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        vocView.Navigated += OnVocViewNavigated;

        StackLayout layout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };

        layout.Children.Add(vocView);
        var page = new ContentPage
        {
            Content = layout
        };
        // Hiding the Shell bars leaves no on-screen back control, so the page closes through the
        // completion address.
        Shell.SetNavBarIsVisible(page, false);
        Shell.SetTabBarIsVisible(page, false);
        await Navigation.PushAsync(page);
    }

    async void OnVocViewNavigated(object sender, WebNavigatedEventArgs e)
    {
        await AppShell.ExecuteIfConnected(async () =>
        {
            try
            {
                if (!(e.Url is null))
                {
                    // Matches anywhere in the address with a culture-sensitive search; the 1.5 s
                    // delay lets the final page show before popping.
                    if (e.Url.IndexOf(submitURL, StringComparison.CurrentCulture) != -1) //URL with Unique ID to track the completion of survey.
                    {
                        await Task.Delay(1500);
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception ex)
            {

                Utils.LogError(ex, GetType().Name);
            }
        });
    }

    public void RefreshValidations()
    {
        try
        {
            RequiredEFTBeneficiaryValidator.RefreshValidation();
            EFTBeneficiaryIsBillingValidator.RefreshValidation();
            RequiredEFTIBAN.RefreshValidation();
            EFTIBANMaskValidator.RefreshValidation();
            RequiredEFTBankNameValidator.RefreshValidation();
            // Reapplies the approval switch's override and refreshes the billing-match validator
            // again with it.
            OnBeneficiaryApprovedChange(switchEFTBeneficiaryApproved, null);
            RequiredEmailAddressValidator.RefreshValidation();
            // The move-out message shows only while the date switch is off.
            lblMoveOutDateMsg.IsVisible = !switchIsDateSet.IsToggled;
        }
        catch (Exception ex)
        {

            Utils.LogError(ex, GetType().Name, " Error RefreshValidations ");
        }
    }

    private async void OnIsBusy(bool value)
    {
        if (value)
        {
            btnRequestNOC.IsEnabled = false;
            // The text is cleared so the activity indicator inside the button is not hidden behind
            // it.
            btnRequestNOC.Text = "";
            InnerActivityIndicator.IsVisible = true;
        }
        else
        {
            btnRequestNOC.IsEnabled = true;
            btnRequestNOC.Text = AppResources.RequestNOCText;
            InnerActivityIndicator.IsVisible = false;
        }
        InnerActivityIndicator.IsRunning = value;
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true consumes the hardware back press; navigation goes to the absolute home
        // route instead of the previous page, and is not awaited.
        Shell.Current.GoToAsync("//home");
        return true;
    }
}
