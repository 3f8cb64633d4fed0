/*
 * Checks the NOC request page in two ways. One path runs end to end through sign-in, the NOC tab
 * and the test server; the other uses a RequestNOC built on the UI thread, with its private fields
 * set by reflection. The end-to-end tests show the bank details are sent first, the NOC follows
 * only when they are accepted, and what the server records. The form tests call RefreshValidations
 * and read ValidateFields to check each rule on its own. OpenNoc returns only once the page has
 * finished checking the account's NOC, which every end-to-end test needs before tapping.
 */
using System.Reflection;
using AlleRix.Views.RequestNOC;
using PhoneHost;
using Tally.Engage.Models.Core;

namespace AlleRix.Tests;

[Collection("app")]
public class NocTests
{
    /// <summary>Signs in, taps the NOC tab and waits until the page has checked the account's NOC.</summary>
    static Phone OpenNoc(Session session, string login = "demo", string password = "Demo@1234")
    {
        var phone = session.Phone;
        session.SignIn(login, password);
        phone.WaitUntil(() => phone.Page is Views.Home.DashboardPage);
        phone.Run(() => { Shell.Current.GoToAsync("//noc"); });
        phone.WaitUntil(() => phone.Page is RequestNOC);
        // The page disables the date picker once its check is done. Only the demo login must also
        // have the button enabled, since other logins may hold a NOC that keeps it off.
        phone.WaitUntil(() => !phone.Find<DatePicker>("dpMoveOutDate").IsEnabled && (login != "demo" || Button(phone).IsEnabled));
        return phone;
    }

    static Button Button(Phone phone) => phone.Find<Button>("btnRequestNOC");
    /// <summary>
    /// Visibility is read on the UI thread through Run.
    /// </summary>
    static bool Shown(Phone phone, string label) => phone.Run(() => phone.Find<Label>(label).IsVisible);

    /// <summary>
    /// The IBAN is typed without spaces, and the page is expected to group it. Bank index 1 is the
    /// entry the first test checks by name and expects to be sent by its code.
    /// </summary>
    static void FillBank(Phone phone, string beneficiary)
    {
        phone.Type("entryEFTBeneficiary", beneficiary);
        phone.Type("entryEFTIBAN", "AE070331234567890123456");
        phone.Run(() => phone.Find<Picker>("pickerEFTBankName").SelectedIndex = 1);
    }

    [Fact]
    public void RequestSendsTheBankDetailsThenTheNocAndOpensTheSurvey()
    {
        using var session = new Session();
        var phone = OpenNoc(session);
        // The email is filled from the account's contact, and the allowed day count is 30.
        Assert.Equal("dana.mansour@example.com", phone.Text("txtEmail"));
        Assert.Equal(30, phone.Run(() => ((RequestNOC)phone.Page).RequestNOCMaxDays));
        Assert.Equal("Abu Dhabi Commercial Bank", phone.Run(() => phone.Find<Picker>("pickerEFTBankName").Items[1]));

        // The lower-case name still passes the billing-name comparison.
        FillBank(phone, "dana mansour");
        phone.Tap("btnRequestNOC");

        // The snackbar carries the new request number and today's date as dd/MM/yyyy.
        phone.WaitFor("[snackbar] Your NOC request NOC-5001 for " + DateTime.Today.ToString("dd/MM/yyyy"));
        var eft = Assert.Single(session.State.EftDetails);
        // The server saw one bank record: the IBAN grouped in fours, the bank's code rather than
        // its name, and opt-out N.
        Assert.Equal(("1001", "dana mansour", "AE07 0331 2345 6789 0123 456", "ADCB", "N"), (eft.PartyId, eft.EFTBeneficiary, eft.EFTIBAN, eft.EFTBankCode, eft.EFTOptOut));
        var noc = Assert.Single(session.State.NocRequests);
        // The NOC record carries the party, the email and today's date in the sortable "s" format.
        Assert.Equal(("1001", "dana.mansour@example.com", DateTime.Today.ToString("s")), (noc.PartyId, noc.EmailAddress, noc.NocDate));
        // After success the app shows a page whose first child is a WebView on this party's
        // survey.
        phone.WaitUntil(() => ((phone.Page as ContentPage)?.Content as StackLayout)?.Children.FirstOrDefault() is WebView { Source: UrlWebViewSource survey }
            && survey.Url.Contains("/survey?id=1001&type=2"));

        // Back on the page, the pending request disables the button.
        phone.Run(() => { Shell.Current.Navigation.PopAsync(); });
        // The button text returning to Request NOC shows the busy state has ended.
        phone.WaitUntil(() => phone.Page is RequestNOC && !Button(phone).IsEnabled && Button(phone).Text == "Request NOC");

        // After demo signs out, omar's page compares with omar's own billing contact.
        phone.Run(() => Shell.Current.GoToAsync("//settings"));
        phone.WaitFor("[page] SettingsPage");
        // The queued answer accepts the sign-out confirmation.
        phone.Answer("accept");
        phone.Tap("Sign Out");
        phone.WaitUntil(() => phone.Page is Views.Account.LoginPage);
        phone = OpenNoc(session, "omar", "Omar@5678");
        // An enabled button and a non-empty CompareValue together show the second account's page
        // is loaded before typing.
        phone.WaitUntil(() => Button(phone).IsEnabled && !string.IsNullOrEmpty(phone.Find<CompareStringBehavior>("EFTBeneficiaryIsBillingValidator").CompareValue));
        FillBank(phone, "Omar Haddad");
        phone.Tap("btnRequestNOC");
        phone.WaitUntil(() => session.State.NocRequests.Count == 2);
        // The second record belongs to party 1003 and keeps the name as typed.
        Assert.Equal(("1003", "Omar Haddad"), (session.State.NocRequests[1].PartyId, session.State.EftDetails[1].EFTBeneficiary));
    }

    [Fact]
    public void AHeldNocDisablesTheButtonAndShowsItsExpiryDate()
    {
        using var session = new Session();
        var phone = OpenNoc(session, "sara", "Sara@2024");
        // A held NOC relabels the date as its expiry, keeps the button off, and shows the date 25
        // days ahead.
        phone.WaitUntil(() => phone.Text("lNOCDate") == "NOC Expiry Date");
        Assert.False(phone.Run(() => Button(phone).IsEnabled));
        Assert.Equal(DateTime.Today.AddDays(25), phone.Run(() => phone.Find<DatePicker>("dpMoveOutDate").Date));
    }

    [Fact]
    public void MissingBankDetailsShowTheirMessagesAndSendNothing()
    {
        using var session = new Session();
        var phone = OpenNoc(session);
        // With empty fields, the three required labels show and the button never leaves its idle
        // text, so nothing reaches the server.
        phone.Tap("btnRequestNOC");
        Assert.True(Shown(phone, "lblEFTBeneficiaryRequired") && Shown(phone, "lblEFTIBANRequired") && Shown(phone, "lblEFTBankNameRequired"));
        Assert.Equal("Request NOC", phone.Run(() => Button(phone).Text));
        Assert.Empty(session.State.EftDetails);
    }

    [Fact]
    public void AnotherBeneficiaryPassesOnlyOnceApproved()
    {
        using var session = new Session();
        var phone = OpenNoc(session);
        FillBank(phone, "Karim Mansour");
        phone.Tap("btnRequestNOC");
        // A name unlike the billing name is refused on the page until the approval switch is on;
        // the record then marks the beneficiary approved with Y.
        Assert.True(Shown(phone, "lblEFTBeneficiaryNotBillingError"));
        Assert.Empty(session.State.EftDetails);

        phone.Tap("switchEFTBeneficiaryApproved");
        Assert.False(Shown(phone, "lblEFTBeneficiaryNotBillingError"));
        phone.Tap("btnRequestNOC");
        phone.WaitFor("[snackbar] Your NOC request");
        Assert.Equal("Y", Assert.Single(session.State.EftDetails).EFTBeneficiaryApproved);
    }

    [Fact]
    public void RefusedBankDetailsShowTheServersMessageAndSendNoNoc()
    {
        using var session = new Session();
        var phone = OpenNoc(session);
        // A name of spaces with approval passes the page but is refused by the server. Its message
        // shows, the button returns, and no NOC follows the failed bank step.
        FillBank(phone, "   ");
        phone.Tap("switchEFTBeneficiaryApproved");
        phone.Tap("btnRequestNOC");
        phone.WaitFor("[snackbar] The beneficiary name is required.");
        phone.WaitUntil(() => Button(phone).Text == "Request NOC" && Button(phone).IsEnabled);
        Assert.Empty(session.State.NocRequests);
    }

    [Fact]
    public void OptingOutOfTheRefundHidesTheBankFieldsAndNeedsNone()
    {
        using var session = new Session();
        var phone = OpenNoc(session);
        // Opting out hides the bank fields, so the request goes ahead without them.
        phone.Tap("switchEFTOptOut");
        phone.WaitUntil(() => !phone.Find<Border>("EFTFieldsStack").IsVisible);
        try
        {
            // Offline, the button comes back after the no-connection notice.
            Environment.SetEnvironmentVariable("ALLERIX_OFFLINE", "true");
            // While the variable is set the request stops before sending; finally clears it so the
            // retry and later tests run online.
            phone.Tap("btnRequestNOC");
            phone.WaitUntil(() => Button(phone).IsEnabled && Button(phone).Text == "Request NOC");
        }
        finally { Environment.SetEnvironmentVariable("ALLERIX_OFFLINE", null); }
        phone.WaitFor("[snackbar] No internet connection.");
        Assert.Empty(session.State.EftDetails);
        // The retry sends the bank step with opt-out Y and gets the first NOC number, so the
        // offline tap created nothing on the server.
        phone.Tap("btnRequestNOC");
        phone.WaitFor("[snackbar] Your NOC request NOC-5001");
        Assert.Equal("Y", Assert.Single(session.State.EftDetails).EFTOptOut);
    }

    /// <summary>A NOC page built on the phone's UI thread, its date set and the billing name known.</summary>
    sealed class Form
    {
        /// <summary>
        /// The page is constructed directly rather than reached by navigation, so the constructor
        /// must supply what loading would set.
        /// </summary>
        public readonly RequestNOC Page = new();

        /// <summary>
        /// Reads a private instance field of RequestNOC by name; a misspelled name makes GetField
        /// return null, and the call then throws.
        /// </summary>
        public T Field<T>(string name) => (T)typeof(RequestNOC).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Page);

        public Form()
        {
            // The date, email, billing name and one bank are set so every check passes except the
            // bank fields, and each test varies only those.
            Field<Switch>("switchIsDateSet").IsToggled = true;
            Field<Entry>("txtEmail").Text = "dana.mansour@example.com";
            Field<CompareStringBehavior>("EFTBeneficiaryIsBillingValidator").CompareValue = "Dana Mansour";
            Field<Picker>("pickerEFTBankName").ItemsSource = new List<LookupValueDisplay> { new() { Code = "ENBD", Value = "Emirates NBD" } };
        }

        /// <summary>Fills the bank fields and checks them as a submit does.</summary>
        public bool Valid(string beneficiary, string iban, int bank = 0)
        {
            Field<Entry>("entryEFTBeneficiary").Text = beneficiary;
            Field<Entry>("entryEFTIBAN").Text = iban;
            Field<Picker>("pickerEFTBankName").SelectedIndex = bank;
            // RefreshValidations runs the checks a submit runs; ValidateFields then reports
            // whether all of them passed.
            Page.RefreshValidations();
            return Page.ValidateFields;
        }
    }

    /// <summary>
    /// The Session is started for its phone's UI thread. The Form must be built inside Run because
    /// its controls belong to that thread.
    /// </summary>
    static void OnForm(Action<Form> check)
    {
        using var session = new Session();
        session.Phone.Run(() => check(new Form()));
    }

    [Fact]
    public void BankDetailsInTheBillingNameWithAFullIbanPass() => OnForm(form =>
    {
        // Extra spaces and different case still match the billing name. The IBAN is rewritten in
        // groups of four: 23 characters become five groups of four and one of three.
        Assert.True(form.Valid(" dana MANSOUR ", "AE070331234567890123456"));
        Assert.Equal("AE07 0331 2345 6789 0123 456", form.Field<Entry>("entryEFTIBAN").Text);
    });

    [Fact]
    public void WithoutTheDateNothingPasses() => OnForm(form =>
    {
        // With the date switch off, every check fails and the move-out date message shows.
        form.Field<Switch>("switchIsDateSet").IsToggled = false;
        Assert.False(form.Valid("Dana Mansour", "AE070331234567890123456"));
        Assert.True(form.Field<Label>("lblMoveOutDateMsg").IsVisible);
    });

    [Fact]
    public void AShortIbanOrNoBankFails() => OnForm(form =>
    {
        Assert.False(form.Valid("Dana Mansour", "AE070331234567890123456", -1));
        // A 12-character IBAN is short of a full one, so the format label shows; bank index -1
        // means no bank is chosen.
        Assert.False(form.Valid("Dana Mansour", "AE0703312345"));
        Assert.True(form.Field<Label>("lblEFTIBANFormat").IsVisible);
    });

    [Fact]
    public void AnotherBeneficiaryPassesOnceApproved() => OnForm(form =>
    {
        // A different beneficiary fails until the approval switch is on; after that the compare
        // validator itself reports valid.
        Assert.False(form.Valid("Karim Mansour", "AE070331234567890123456"));
        form.Field<Switch>("switchEFTBeneficiaryApproved").IsToggled = true;
        Assert.True(form.Field<CompareStringBehavior>("EFTBeneficiaryIsBillingValidator").IsValid);
        Assert.True(form.Page.ValidateFields);
    });

    [Fact]
    public void AnEmailLeftInvalidFails() => OnForm(form =>
    {
        var email = form.Field<Entry>("txtEmail");
        // Focusing and then leaving the entry triggers the email check, as a user moving off the
        // field would.
        email.Text = "dana@";
        ((IView)email).IsFocused = true;
        ((IView)email).IsFocused = false;
        Assert.False(form.Valid("Dana Mansour", "AE070331234567890123456"));
        Assert.True(form.Field<Label>("lblEmailAddressFormatInvalid").IsVisible);
    });

    [Fact]
    public void TheDateRunsAheadForAPositiveDayCountAndBackForANegativeOne() => OnForm(form =>
    {
        // Calls the private limit methods by reflection. A positive count opens a window from
        // today forward, so 30 gives today to today+30. A negative count gives a window ending
        // today, so -3 gives today-3 to today.
        DateTime Limit(string method) => (DateTime)typeof(RequestNOC).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form.Page, null);
        form.Page.RequestNOCMaxDays = 30;
        Assert.Equal((DateTime.Today, DateTime.Today.AddDays(30)), (Limit("GetMinMoveOutDate"), Limit("GetMaxMoveOutDate")));
        form.Page.RequestNOCMaxDays = -3;
        Assert.Equal((DateTime.Today.AddDays(-3), DateTime.Today), (Limit("GetMinMoveOutDate"), Limit("GetMaxMoveOutDate")));
    });
}
