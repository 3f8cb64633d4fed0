/*
 * Drives the app's sign-in flows end to end on a simulated phone and checks the results in the
 * fake server state (`s.State`) and in secure storage. Each test opens a `Session`, waits for
 * screen log lines such as "[page] …" or "[snackbar] …", and asserts on tokens, stored keys or the
 * current page. Some tests steer app behaviour through process environment variables, which are
 * always cleared in `finally`. The tests share the "app" xUnit collection, so they run one after
 * another rather than in parallel.
 */
using AlleRix.Constants;
using AlleRix.Managers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using PhoneHost;
using Syncfusion.Maui.Buttons;
using Tally.Engage.Models;

namespace AlleRix.Tests;

[Collection("app")]
public class SignInTests
{
    /// <summary>
    /// Blocks on the async read so the stored value can be passed straight into an `Assert` call.
    /// </summary>
    static string Secure(string key) => SecureStorage.Default.GetAsync(key).Result;

    static void Setting(string name, string value) => Environment.SetEnvironmentVariable(name, value);

    /// <summary>
    /// Runs on the phone's UI context and picks the `index`-th `SfButton` in tree order, so index 0
    /// is the first such button anywhere under the page.
    /// </summary>
    static void TapSfButton(Phone phone, int index) => phone.Run(() => Descendants(phone.Page).OfType<SfButton>().ElementAt(index).SendClicked());

    /// <summary>
    /// Walks the tree depth-first, with each child placed before its own descendants; the root
    /// element itself is never yielded.
    /// </summary>
    static IEnumerable<Element> Descendants(Element e) =>
        ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>().SelectMany(c => Descendants(c).Prepend(c));

    /// <summary>Turns fingerprint sign-in on from the dashboard, then starts the app again on the welcome-back page.</summary>
    static void SaveFingerprintSignIn(Session s)
    {
        s.Phone.WaitFor("[page] DashboardPage");
        s.Phone.WaitUntil(() => s.Phone.Find<Syncfusion.Maui.Popup.SfPopup>("alertWithIcon").IsVisible);
        s.Phone.Tap(AlleRix.Resources.Languages.AppResources.LogBioYes);
        s.Phone.WaitFor("[snackbar] Fingerprint login has been enabled.");
        s.Restart();
        s.Phone.WaitFor("[page] LoggedInPage");
        // The account number shown on the welcome-back page confirms that the restarted app
        // restored the saved account.
        s.Phone.WaitUntil(() => s.Phone.Text("lblAccountNum") == "300100101");
    }

    static async Task<UserResponse> SignInThroughManager()
    {
        // Signs in through the API manager instead of the UI, then stores both tokens under the
        // same keys that the UI sign-in test reads back.
        var signIn = await new CustomerUsersApiManager().ValidateUser(new LoginCredentials { OSSLogin = "demo", Password = "Demo@1234" });
        await SecureStorage.Default.SetAsync("access_token", signIn.Token.AccessToken);
        await SecureStorage.Default.SetAsync("refresh_token", signIn.Token.RefreshToken);
        return signIn;
    }

    [Fact]
    public void SignInStoresTheTokensAndOpensTheDashboard()
    {
        using var s = new Session();
        s.SignIn();
        s.Phone.WaitFor("[page] DashboardPage");
        // Exactly one token pair must have been issued, and secure storage must hold that same
        // pair.
        var issued = Assert.Single(s.State.Tokens);
        Assert.Equal(issued.Access, Secure("access_token"));
        Assert.Equal(issued.Refresh, Secure("refresh_token"));
        Assert.Equal("300100101", Settings.SelectedAccount);
        // No dialog may appear, so a normal sign-in shows no version prompt.
        Assert.DoesNotContain(s.Phone.Screen, l => l.StartsWith("[dialog]"));
        s.Phone.WaitUntil(() => s.Phone.Text("lblAccountNumberValue")?.Contains("300100101") == true);
        Assert.Equal("Dana Mansour", s.Phone.Text("lblAccountNameValue"));
    }

    [Fact]
    public void RefusedSignInStaysOnTheSignInPage()
    {
        using var s = new Session();
        var p = s.Phone;
        p.WaitFor("[page] LoginPage");
        p.Type("entryWebLogin", "demo");
        // Submits with an empty password, which must be caught on the phone with the spinner still
        // hidden.
        p.Run(() => p.Find<Entry>("entryPassword").SendCompleted());
        p.WaitFor("[snackbar] Please fill in all required fields.");
        Assert.False(p.Find<ActivityIndicator>("InnerActivityIndicator").IsVisible);

        s.SignIn("demo", "wrong");
        p.WaitFor("[snackbar] The username or password is incorrect.");
        // After a refused sign-in the password field is cleared and no token is issued.
        Assert.Equal("", p.Text("entryPassword"));
        Assert.IsType<Views.Account.LoginPage>(p.Page);
        Assert.Empty(s.State.Tokens);
    }

    [Fact]
    public void ForgotPasswordRequestsAReminderForTheLoginTyped()
    {
        using var s = new Session();
        var p = s.Phone;
        p.WaitFor("[page] LoginPage");
        p.Tap("btnForgotPassword");
        p.WaitFor("[page] ForgotPasswordPage");
        p.Tap("btnSubmit");
        p.WaitFor("[snackbar] Please fill in all required fields.");
        p.Type("entryWebLogin", "demo");
        p.Tap("btnSubmit");
        var notice = p.WaitFor("[snackbar] A password reminder has been sent to the e-mail address registered for demo.");
        // The snackbar line ends with its colour in parentheses, so this checks that the notice is
        // shown in dim grey.
        Assert.EndsWith($"({Colors.DimGray.ToHex()})", notice);
        Assert.Equal(["demo"], s.State.PasswordReminders);
    }

    [Fact]
    public void FingerprintSignsInFromBothSignInPages()
    {
        using var s = new Session();
        s.SignIn();
        SaveFingerprintSignIn(s);
        var p = s.Phone;
        try
        {
            // Environment variables are process-wide, so the `finally` block resets this one
            // before the next fingerprint attempt.
            Setting("ALLERIX_FINGERPRINT_MATCH", "false");
            p.Tap("btnAuthenticate");
            p.WaitFor("[snackbar] Access denied");
        }
        finally { Setting("ALLERIX_FINGERPRINT_MATCH", null); }
        // The failed fingerprint match issued no new token. The next successful match raises the
        // count to 2, and the sign-in page's fingerprint button raises it to 3.
        Assert.Single(s.State.Tokens);

        p.Tap("btnAuthenticate");
        p.WaitFor("[page] DashboardPage");
        Assert.Equal(2, s.State.Tokens.Count);

        p.Run(() => Shell.Current.GoToAsync("//LoginPage"));
        p.WaitFor("[page] LoginPage");
        TapSfButton(p, 0);
        // The screen log keeps every line, so two dashboard entries mark the second arrival rather
        // than the first.
        p.WaitUntil(() => p.Screen.Count(l => l == "[page] DashboardPage") == 2);
        Assert.Equal(3, s.State.Tokens.Count);
    }

    [Fact]
    public void LoggingInWithAnotherAccountForgetsTheFingerprintSignIn()
    {
        using var s = new Session();
        s.SignIn();
        SaveFingerprintSignIn(s);
        s.Phone.Tap("btnLoginWithAnotherAccount");
        s.Phone.WaitFor("[page] LoginPage");
        // Both keys are cleared, so after the restart the app opens the plain sign-in page instead
        // of the welcome-back page.
        Assert.Null(Secure("biometric_enabled"));
        Assert.Null(Secure("auth_token"));
        s.Restart();
        s.Phone.WaitFor("[page] LoginPage");
    }

    [Fact]
    public void QuickPayAndTermsOpenTheBrowserFromBothSignInPages()
    {
        using var s = new Session();
        var quickPay = "[browser] " + AppConstants.QuickPayURL;
        var terms = "[browser] " + s.State.Data.ContactUs.TermsUrl;
        s.Phone.WaitFor("[page] LoginPage");
        TapSfButton(s.Phone, 1);
        s.Phone.WaitFor(quickPay);
        // Terms is only tapped once the unauthenticated mobile configuration has loaded.
        s.Phone.WaitUntil(() => AppShell.MobileConfiguration.Unauthenticated != null);
        s.Phone.Tap("lblTerms");
        s.Phone.WaitFor(terms);

        s.SignIn();
        SaveFingerprintSignIn(s);
        TapSfButton(s.Phone, 0);
        s.Phone.WaitFor(quickPay);
        s.Phone.Tap("lblTerms");
        s.Phone.WaitFor(terms);
    }

    [Fact]
    public void VersionCheckPromptsAndKeepsAVersionBelowTheMinimumOut()
    {
        using var s = new Session();
        var p = s.Phone;
        try
        {
            // 0.8.0 is below the 0.9.0 minimum, so cancelling keeps the user on the sign-in page.
            Setting("ALLERIX_APP_VERSION", "0.8.0");
            s.SignIn();
            p.WaitFor("[dialog] Update App?: App is out of date: version 0.9.0 or later is needed.");
            p.Answer("cancel");
            p.WaitUntil(() => p.Find<Button>("btnAuthenticate").IsEnabled);
            Assert.IsType<Views.Account.LoginPage>(p.Page);

            Setting("ALLERIX_APP_VERSION", null);
            s.SignIn();
            SaveFingerprintSignIn(s);
            p = s.Phone;
            // 0.9.5 meets the minimum but is older than the available 1.0.0, so cancelling the
            // prompt still leads to the dashboard.
            Setting("ALLERIX_APP_VERSION", "0.9.5");
            p.Tap("btnAuthenticate");
            p.WaitFor("[dialog] Update App?: App is out of date: version 1.0.0 is available.");
            p.Answer("cancel");
            p.WaitFor("[page] DashboardPage");
        }
        finally { Setting("ALLERIX_APP_VERSION", null); }
    }

    [Fact]
    public async Task AnExpiredAccessTokenIsRefreshedOnceAndTheCallResent()
    {
        // Access tokens live 1 second, and the 1100 ms delay guarantees that the first token has
        // expired before the finance call.
        using var s = new Session(accessTokenSeconds: 1);
        s.Phone.WaitFor("[page] LoginPage");
        await SignInThroughManager();
        await Task.Delay(1100);
        var invoice = await new CustomerAccountApiManager().GetCustomerFinanceDetails(new BaseModel { PartyId = "1001" });
        Assert.Equal("300100101", invoice.PartyCode);
        // Only the first token is marked renewed, which means exactly one refresh happened, and
        // the token it produced is now the stored one.
        Assert.Same(s.State.Tokens[0], Assert.Single(s.State.Tokens, t => t.Renewed));
        Assert.Equal(s.State.Tokens[1].Access, Secure("access_token"));
    }

    [Fact]
    public async Task ARefusedRefreshGivesNoAnswerAndIsNotRepeated()
    {
        using var s = new Session();
        s.Phone.WaitFor("[page] LoginPage");
        await SignInThroughManager();
        // Revoking every token makes the refresh fail. The call then returns null, shows one toast
        // and issues no new token.
        s.State.Tokens.ForEach(t => t.Revoked = true);
        Assert.Null(await new CustomerAccountApiManager().GetCustomerFinanceDetails(new BaseModel { PartyId = "1001" }));
        s.Phone.WaitFor("[toast] Invalid attempt!");
        Assert.Single(s.Phone.Screen, l => l == "[toast] Invalid attempt!");
        Assert.Single(s.State.Tokens);
    }

    [Fact]
    public void OfflineTheSignInShowsTheNoConnectionNoticeAndSendsNothing()
    {
        using var s = new Session();
        try
        {
            // While offline the sign-in must stop before sending anything, so no token is issued.
            Setting("ALLERIX_OFFLINE", "true");
            s.SignIn();
            s.Phone.WaitFor("[snackbar] No internet connection.");
        }
        finally { Setting("ALLERIX_OFFLINE", null); }
        Assert.IsType<Views.Account.LoginPage>(s.Phone.Page);
        Assert.Empty(s.State.Tokens);
    }

    [Fact]
    public async Task ErrorsReachTheServersLog()
    {
        using var s = new Session();
        s.Phone.WaitFor("[page] LoginPage");
        // The logged text is the message and the third argument joined by a space; characters such
        // as `/`, `%`, `?`, `#` and `&` must arrive unchanged.
        await Utils.LogErrorToServer("Payment failed at /payments: 50% done?", "GetPaymentInfo", "#2 & more");
        Assert.Equal(new MobileApi.LoggedError("GetPaymentInfo", "Payment failed at /payments: 50% done? #2 & more"), Assert.Single(s.State.Errors));
    }
}
