/*
 * Drives the app through a test phone from a real sign-in, then checks the dashboard, the
 * fingerprint offer, the invoice viewer, statements and usage against a server state. Each test
 * can edit that state before sign-in. Dashboard builds a Session, passes its ServerState to the
 * optional hook, signs in, and waits until the dashboard shows an account number. Every test
 * therefore starts from the same loaded screen. Some tests change process-wide settings, such as
 * environment variables or the default thread culture, and undo them in finally blocks. The shared
 * "app" xUnit collection keeps these classes from running in parallel while those global values
 * are changed.
 */
using System.Globalization;
using AlleRix.Models;
using AlleRix.Views.Account;
using AlleRix.Views.Home;
using MobileApi;
using PhoneHost;
using Syncfusion.Maui.Charts;
using Syncfusion.Maui.ListView;
using Syncfusion.Maui.Popup;

namespace AlleRix.Tests;

/// <summary>Dashboard, the fingerprint offer, view invoice, statements and usage, run from sign-in.</summary>
[Collection("app")]
public class DashboardTests
{
    // Each test is a new start of the app, which offers fingerprint sign-in again.

    static Session Dashboard(Action<ServerState> before = null, string login = "demo", string password = "Demo@1234", int? tokenSeconds = null)
    {
        // tokenSeconds is passed through so a test can shorten the sign-in token's life; the
        // refresh test uses one second.
        var session = new Session(tokenSeconds);
        // The hook runs before sign-in, so the dashboard's first load already sees the edited
        // data.
        before?.Invoke(session.State);
        session.SignIn(login, password);
        // Waiting for the number label to hold "300" shows the account data has been bound, not
        // only that the page is on screen.
        session.Phone.WaitUntil(() => session.Phone.Page is DashboardPage && session.Phone.Text("lblAccountNumberValue")?.Contains("300") == true);
        return session;
    }

    /// <summary>
    /// First throws when no party has the id, which fails the test at once.
    /// </summary>
    static PartyData Party(ServerState state, int id) => state.Data.Parties.First(p => p.Id == id);
    /// <summary>
    /// The fingerprint offer is the SfPopup named alertWithIcon; IsOpen is read on the phone's UI
    /// thread through Run.
    /// </summary>
    static bool OfferOpen(Phone phone) => phone.Run(() => phone.Find<SfPopup>("alertWithIcon").IsOpen);
    /// <summary>
    /// Blocks on the async secure-storage read with Result, on the phone's thread.
    /// </summary>
    static string Stored(Phone phone, string key) => phone.Run(() => SecureStorage.Default.GetAsync(key).Result);

    static void Home(Phone phone)
    {
        // Returns to the dashboard tab by Shell route and waits for the page, so the next tap
        // lands on it.
        phone.Run(() => Shell.Current.GoToAsync("//home"));
        phone.WaitUntil(() => phone.Page is DashboardPage);
    }

    [Fact]
    public void DashboardShowsTheAccountItsDuesAndLinksToItsPages()
    {
        // For the demo account, this account owes 468.2. The total due across it and its one
        // linked account is 1698.85, and the radial chart draws that total.
        using var session = Dashboard();
        var phone = session.Phone;
        Assert.Equal("Dana Mansour", phone.Text("lblAccountNameValue"));
        Assert.Equal("Account Number - 300100101", phone.Text("lblAccountNumberValue"));
        Assert.Equal("468.2", phone.Text("lblThisAccountDueValue"));
        Assert.Equal("1698.85", phone.Text("lblAmountDueValue"));
        Assert.Equal("1 linked accounts", phone.Text("lblViewNumberOfLinkedAccounts"));
        Assert.Equal(1698.85m, phone.Run(() => ((List<Data>)phone.Find<RadialBarSeries>("amtChart").ItemsSource).Single().Amount));
        // An account that is not overdue leaves the premium message empty.
        Assert.Equal("", phone.Run(() => phone.Find<Label>("lblPremiumMessage").FormattedText.ToString()));

        // Each link must open its page; going home between links makes every tap start from the
        // dashboard.
        foreach (var (link, page) in new[] { ("btnPaynow", "PaymentPage"), ("btnViewBillsPayments", "StatementsListPage"),
            ("lblViewAndManageLinkAccounts", "ManageLinkedAccounts"), ("btnPayLinkedAccounts", "PayLinkedAccountPage") })
        {
            phone.Tap(link);
            phone.WaitUntil(() => phone.Page.GetType().Name == page);
            Home(phone);
        }
        // The answer is queued before the dialog appears, so the log-off confirmation is accepted
        // as soon as it shows. Back on the dashboard asks to log off and ends on the login page.
        phone.Answer("accept");
        phone.Run(() => phone.Page.SendBackButtonPressed());
        phone.WaitFor("[dialog] Log Off: Are you sure you want to Log Off?");
        phone.WaitUntil(() => phone.Page is LoginPage);
    }

    [Fact]
    public void OverdueAccountShowsTheDisconnectionMessageWithTheBoldPayPrompt()
    {
        // Removing party 1001's last payment before sign-in leaves the account overdue. The
        // message is then three spans, and only the middle "Pay This Account" span is bold.
        using var session = Dashboard(s => Party(s, 1001).Payments.RemoveAt(Party(s, 1001).Payments.Count - 1));
        var spans = session.Phone.Run(() => session.Phone.Find<Label>("lblPremiumMessage").FormattedText.Spans.ToList());
        Assert.Equal(new[] { "Your account is overdue by 440.80 AED. ", "Pay This Account", " to avoid disconnection." }, spans.Select(s => s.Text));
        Assert.Equal(FontAttributes.Bold, spans[1].FontAttributes);
    }

    [Fact]
    public void WithoutLinkedAccountsOnlyThisAccountShowsAndCreditIsDrawnAsZero()
    {
        // A 400 payment added before sign-in puts this party in credit at -101.1. With no linked
        // accounts the total label hides, and the chart draws zero instead of a negative amount.
        using var session = Dashboard(s => Party(s, 2001).Payments.Add(new MobileApi.Entry { Id = 89999, Day = 1, Amount = 400, Method = "Card" }), "sara", "Sara@2024");
        var phone = session.Phone;
        Assert.Equal("-101.1", phone.Text("lblThisAccountDueValue"));
        Assert.False(phone.Run(() => phone.Find<Label>("lblAmountDueValue").IsVisible));
        Assert.Equal("0 linked accounts", phone.Text("lblViewNumberOfLinkedAccounts"));
        Assert.Equal(0m, phone.Run(() => ((List<Data>)phone.Find<RadialBarSeries>("amtChart").ItemsSource).Single().Amount));
    }

    [Fact]
    public void EnablingFingerprintSignInSavesThePartyAndToken()
    {
        using var session = Dashboard();
        var phone = session.Phone;
        // The offer opens on a fresh start after a password sign-in.
        Assert.True(OfferOpen(phone));
        Assert.NotNull(phone.Find<Label>("Would you like to enable biometric authentication?"));
        phone.Tap("Enable");
        phone.WaitFor("[snackbar] Fingerprint login has been enabled.");
        Assert.False(OfferOpen(phone));
        // Enabling stores the flag, party id and party code, and copies the current access_token
        // under auth_token. Comparing with the stored access_token keeps the test free of any
        // token value.
        Assert.Equal(new[] { "True", "1001", "300100101", Stored(phone, "access_token") },
            new[] { "biometric_enabled", "biometric_partyid", "biometric_partycode", "auth_token" }.Select(k => Stored(phone, k)));
    }

    [Fact]
    public void DecliningFingerprintSignInKeepsTheOfferAway()
    {
        using var session = Dashboard();
        var phone = session.Phone;
        // Declining stores False rather than leaving the key unset; the restart below checks that
        // this keeps the offer closed.
        phone.Tap("No, thanks");
        phone.WaitUntil(() => !OfferOpen(phone));
        Assert.Equal("False", Stored(phone, "biometric_enabled"));

        // Restart starts the app again over the same storage, and SignIn with no arguments uses
        // the session's default login. Waiting for the account name ensures the dashboard has
        // loaded before the offer is checked.
        session.Restart();
        session.SignIn();
        session.Phone.WaitUntil(() => session.Phone.Page is DashboardPage && session.Phone.Text("lblAccountNameValue") == "Dana Mansour");
        Assert.False(OfferOpen(session.Phone));
    }

    [Fact]
    public void NoFingerprintSensorMeansNoOffer()
    {
        // The variable is process-wide, so finally clears it even when the assertion fails,
        // leaving later tests with a sensor.
        Environment.SetEnvironmentVariable("ALLERIX_FINGERPRINT_AVAILABLE", "false");
        try
        {
            using var session = Dashboard();
            Assert.False(OfferOpen(session.Phone));
        }
        finally { Environment.SetEnvironmentVariable("ALLERIX_FINGERPRINT_AVAILABLE", null); }
    }

    [Fact]
    public void ViewInvoiceSavesAndOpensTheCurrentInvoice()
    {
        // Deleting the file first proves the tap writes it anew. The intent must then name that
        // same file through the file provider.
        var file = Path.Combine(Path.GetTempPath(), "com.dalsavio.myaccount", "files", "Dalsavio", "INV-70114.pdf");
        File.Delete(file);
        using var session = Dashboard();
        session.Phone.Tap("lblViewInvoice");
        session.Phone.WaitFor("[intent] VIEW content://com.dalsavio.myaccount.fileprovider/files/Dalsavio/INV-70114.pdf application/pdf");
        // The saved file must begin with the %PDF header.
        Assert.StartsWith("%PDF", File.ReadAllText(file));
    }

    [Fact]
    public void NoInvoiceShowsTheInvoiceNotFoundNotice()
    {
        // With the party's invoices cleared before sign-in there is nothing to download, and no
        // intent line appears on the screen log.
        using var session = Dashboard(s => Party(s, 1001).Invoices.Clear());
        session.Phone.Tap("lblViewInvoice");
        session.Phone.WaitFor("[snackbar] No invoice was found.");
        Assert.DoesNotContain(session.Phone.Screen, l => l.StartsWith("[intent]"));
    }

    [Fact]
    public void InvoiceDownloadWithAnExpiredTokenRefreshesItOnce()
    {
        // A one-second token is stale after the 1.1-second sleep. The renewed count is taken just
        // before the tap, so the assertion proves the download caused exactly one renewal.
        using var session = Dashboard(tokenSeconds: 1);
        Thread.Sleep(1100);
        var renewed = session.State.Tokens.Count(t => t.Renewed);
        session.Phone.Tap("lblViewInvoice");
        session.Phone.WaitFor("[intent] VIEW content://com.dalsavio.myaccount.fileprovider/files/Dalsavio/INV-70114.pdf");
        Assert.Equal(renewed + 1, session.State.Tokens.Count(t => t.Renewed));
    }

    [Fact]
    public void StatementsShowBalanceMonthsMoreRowsAndOpenDocuments()
    {
        using var session = Dashboard();
        var phone = session.Phone;
        phone.Tap("btnViewBillsPayments");
        // Waiting for the 468.20 balance ensures the statements have loaded before the list is
        // read.
        phone.WaitUntil(() => phone.Page.GetType().Name == "StatementsListPage" && phone.Text("lblBalanceValue") == "468.20");
        var list = phone.Find<SfListView>("lvStatements");
        // Rows reads ItemsSource afresh on the UI thread at each call, so counts taken after
        // LoadMore include the new rows.
        List<StatementModel> Rows() => phone.Run(() => list.ItemsSource.Cast<StatementModel>().ToList());
        // The first load holds 25 rows under 13 month headers, starting with the current month;
        // two LoadMore calls end at 27 rows in all.
        Assert.Equal(25, Rows().Count);
        Assert.Equal(DateTime.Today.ToString("MMMM yyyy", CultureInfo.InvariantCulture), Rows()[0].HeaderName);
        Assert.Equal(13, Rows().Select(r => r.HeaderName).Distinct().Count());
        phone.Run(list.LoadMore);
        phone.Run(list.LoadMore);
        Assert.Equal(27, Rows().Count);

        // The first invoice row and the first receipt row each open their own PDF, matched by file
        // name in the intent line.
        phone.Run(() => list.TapItem(Rows().First(r => r.TranType == "Invoice")));
        phone.WaitFor("Dalsavio/INV-70114.pdf application/pdf");
        phone.Run(() => list.TapItem(Rows().First(r => r.TranType == "Receipt")));
        phone.WaitFor("Dalsavio/RCT-80113.pdf application/pdf");
    }

    [Fact]
    public void UsageShowsTheSeriesAndTheSelectedMonth()
    {
        using var session = Dashboard();
        var phone = session.Phone;
        // The column series exists before the data arrives; its ItemsSource stays null until the
        // usage load completes.
        phone.Run(() => Shell.Current.GoToAsync("//usage"));
        var columns = phone.Find<ColumnSeries>("columnSeries");
        phone.WaitUntil(() => columns.ItemsSource != null);
        var points = phone.Run(() => ((IEnumerable<UsageModel>)columns.ItemsSource).ToList());
        // Both the column and line series carry 12 monthly points, and the axis maximum and title
        // are fixed.
        Assert.Equal(12, points.Count);
        Assert.Equal(12, phone.Run(() => ((IEnumerable<UsageModel>)phone.Find<LineSeries>("lineSeries").ItemsSource).Count()));
        Assert.Equal((1700d, "Consumption (kWh)"), phone.Run(() => (phone.Find<NumericalAxis>("numericalAxis").Maximum, phone.Find<NumericalAxis>("numericalAxis").Title.Text)));

        // The test expects point 2 to be the month ten months back. The daily value is that
        // month's total over its days, rounded to two places: 1240 over a 31-day month gives
        // 40.00.
        phone.Run(() => columns.SelectDataPoint(2));
        var month = DateTime.Today.AddMonths(-10);
        Assert.Equal("1,240.00", phone.Text("lblMonthValue"));
        Assert.Equal("Total usage for " + month.ToString("MMM yyyy", CultureInfo.InvariantCulture), phone.Text("lblMonthText"));
        Assert.Equal(Math.Round(1240m / DateTime.DaysInMonth(month.Year, month.Month), 2).ToString("#,##0.00"), phone.Text("lblDayValue"));
        // Selecting the same point again keeps the selection hint visible.
        phone.Run(() => columns.SelectDataPoint(2));
        Assert.True(phone.Run(() => phone.Find<Label>("lblBarSelectionText").IsVisible));
    }

    [Fact]
    public void APhoneWithSaudiSettingsReadsTheServersAmountsAndDates()
    {
        // ar-SA writes decimals with the Arabic decimal separator and dates in the Umm al-Qura calendar.
        var saudi = CultureInfo.GetCultureInfo("ar-SA");
        // DefaultThreadCurrentCulture applies to threads that set no culture of their own, so it
        // is set before the session starts. finally resets it to null so later tests read amounts
        // in the default culture.
        CultureInfo.DefaultThreadCurrentCulture = saudi;
        try
        {
            using var session = Dashboard(login: "sara", password: "Sara@2024");
            var phone = session.Phone;
            // The chart amount must still be 298.9, so the server's decimal is read correctly
            // under this culture.
            Assert.Equal(298.9m, phone.Run(() => ((List<Data>)phone.Find<RadialBarSeries>("amtChart").ItemsSource).Single().Amount));

            phone.Tap("btnViewBillsPayments");
            phone.WaitUntil(() => phone.Page.GetType().Name == "StatementsListPage" && phone.Text("lblBalanceValue")?.Length > 0);
            // The balance label is formatted in the phone's culture, while its value is unchanged.
            Assert.Equal(298.9m.ToString("#,##0.00", saudi), phone.Text("lblBalanceValue"));

            phone.Run(() => Shell.Current.GoToAsync("//usage"));
            phone.WaitUntil(() => phone.Find<SfCartesianChart>("chart")?.IsVisible == true);
            var points = phone.Run(() => ((IEnumerable<UsageModel>)phone.Find<ColumnSeries>("columnSeries").ItemsSource)?.ToList());
            // This account has six usage points. The day label must show the point's invariant
            // AvgDailyUsageDisplay re-formatted in the phone's culture.
            Assert.Equal(6, points?.Count);
            phone.Run(() => phone.Find<ColumnSeries>("columnSeries").SelectDataPoint(0));
            Assert.Equal(decimal.Parse(points[0].AvgDailyUsageDisplay, CultureInfo.InvariantCulture).ToString("#,##0.00", saudi), phone.Text("lblDayValue"));

            phone.Run(() => Shell.Current.GoToAsync("//settings"));
            phone.WaitFor("[page] SettingsPage");
            phone.Tap("gridMyProf");
            phone.WaitUntil(() => phone.Page is MyProfilePage && phone.Text("txtEmiratesId") != null);
            // The profile's date must come through as the same DateTime the server sent, not
            // misread under the phone's calendar.
            Assert.Equal(new DateTime(2026, 8, 1), phone.Run(() => phone.Find<DatePicker>("pickerDate").Date));

            phone.Run(() => Shell.Current.GoToAsync("//noc"));
            // This account's NOC date must land 25 days ahead, as it does under the default
            // culture.
            phone.WaitUntil(() => phone.Page is Views.RequestNOC.RequestNOC && phone.Find<DatePicker>("dpMoveOutDate").Date == DateTime.Today.AddDays(25));
        }
        finally { CultureInfo.DefaultThreadCurrentCulture = null; }
    }

    [Fact]
    public void UsageErrorAnswerShowsItsMessage()
    {
        using var session = Dashboard();
        // Changing the site id after sign-in makes the usage request name a site the server does
        // not find, and the server's error text reaches a snackbar.
        Party(session.State, 1001).Sites[0].Id = 999;
        session.Phone.Run(() => Shell.Current.GoToAsync("//usage"));
        session.Phone.WaitFor("[snackbar] Site 501 is not on this account.");
    }
}
