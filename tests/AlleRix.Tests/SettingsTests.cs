/*
 * Checks the Settings tab end to end: contact-us enquiries, language choice, device
 * deregistration, log off against sign out, and the terms and privacy links. OnSettings signs in
 * and calls GoToSettings. GoToSettings waits for the dashboard's account before changing tabs,
 * then waits for Settings to show the account name, so each tap finds a loaded page. Dialogs and
 * sheets are answered by queuing the answer with Answer before the tap that opens them. The tests
 * wait on the screen log's dialog, sheet, snackbar, browser and dialer lines.
 */
using AlleRix.Resources.Languages;
using AlleRix.Views.Account;
using AlleRix.Views.Home;
using AlleRix.Views.Setting;
using Syncfusion.Maui.Popup;

namespace AlleRix.Tests;

[Collection("app")]
public class SettingsTests
{
    /// <summary>Signs demo in, lets the dashboard load, then opens the Settings tab and waits for its load.</summary>
    static Session OnSettings()
    {
        var session = new Session();
        session.SignIn();
        GoToSettings(session.Phone);
        return session;
    }

    static void GoToSettings(PhoneHost.Phone phone)
    {
        phone.WaitUntil(() => phone.Page is DashboardPage);
        // The account number must be present before switching, which shows the dashboard's load is
        // complete.
        phone.WaitUntil(() => phone.Text("lblAccountNumberValue")?.Contains("300100101") == true);
        phone.Run(() => Shell.Current.GoToAsync("//settings"));
        phone.WaitUntil(() => phone.Page is SettingsPage);
        phone.WaitUntil(() => phone.Text("lblAccountName") == "Dana Mansour");
    }

    [Fact]
    public void ContactUsOpensTheServersDetailsAndSendsAnEnquiry()
    {
        using var session = OnSettings();
        var phone = session.Phone;
        phone.Tap("Contact Us");
        phone.WaitUntil(() => phone.Page is ContactUsPage);
        phone.WaitUntil(() => phone.Find<Picker>("pickerEnquiry")?.SelectedItem != null);
        // The enquiry types come from the server in this order, and the first is preselected.
        Assert.Equal(["BILL", "SUPPLY", "METER", "OTHER"], phone.Run(() => phone.Find<Picker>("pickerEnquiry").ItemsSource.Cast<Tally.Engage.Models.Core.LookupValueDisplay>().Select(l => l.Code)));
        Assert.Equal(0, phone.Run(() => phone.Find<Picker>("pickerEnquiry").SelectedIndex));

        // Email and website open the browser. Call asks first, and only an accepted dialog reaches
        // the dialer.
        phone.Tap("borderEmail");
        phone.WaitFor("[browser] mailto:care@example.com");
        phone.Tap("borderWebsite");
        phone.WaitFor("[browser] http://www.example.com/");
        phone.Answer("accept");
        phone.Tap("borderCall");
        phone.WaitFor("[dialog] Dial Number: Call +971 4 555 0100? [Yes] [No]");
        phone.WaitFor("[dialer] +971 4 555 0100");
        phone.Answer("cancel");
        phone.Tap("borderCall");
        // A cancelled second call shows a second dialog. The sleep gives a stray dialer line time
        // to appear before the check that there is still only one.
        phone.WaitUntil(() => phone.Screen.Count(l => l.StartsWith("[dialog] Dial Number")) == 2);
        Thread.Sleep(300);
        Assert.Single(phone.Screen, l => l.StartsWith("[dialer]"));

        // An empty description is stopped on the page with the required-fields notice, and nothing
        // is sent.
        phone.Tap("btnSubmit");
        phone.WaitFor("[snackbar] " + AppResources.RequiredFieldsDesc);
        Assert.Empty(session.State.ServiceRequests);
        phone.Type("editorDescription", "The meter was not read this month.");
        phone.Tap("btnSubmit");
        phone.WaitFor("[snackbar] Your request SR-1001 has been received.");
        var request = Assert.Single(session.State.ServiceRequests);
        // The request carries the preselected type, the text, customer copy Y and party 1001.
        // Success clears the editor.
        Assert.Equal(("BILL", "The meter was not read this month.", "Y", "1001"), (request.RequestType, request.RequestBody, request.EmailCustCopy, request.PartyId));
        Assert.Equal("", phone.Text("editorDescription"));

        // Offline, the button comes back after the no-connection notice.
        try
        {
            // finally clears the offline variable even if the wait fails.
            Environment.SetEnvironmentVariable("ALLERIX_OFFLINE", "true");
            phone.Tap("btnSubmit");
            phone.WaitUntil(() => phone.Find<Button>("btnSubmit").IsEnabled && phone.Text("btnSubmit") == AppResources.SubmitText);
        }
        finally { Environment.SetEnvironmentVariable("ALLERIX_OFFLINE", null); }
        phone.WaitFor("[snackbar] No internet connection.");
    }

    [Fact]
    public void ARefusedEnquiryShowsTheServersMessageAndKeepsTheDescription()
    {
        using var session = OnSettings();
        var phone = session.Phone;
        phone.Tap("Contact Us");
        phone.WaitUntil(() => phone.Page is ContactUsPage);
        phone.WaitUntil(() => phone.Find<Picker>("pickerEnquiry")?.SelectedItem != null);
        // With no type chosen, the submit is refused with that notice and the typed description
        // stays.
        phone.Run(() => phone.Find<Picker>("pickerEnquiry").SelectedIndex = -1);
        phone.Type("editorDescription", "No type chosen.");
        phone.Tap("btnSubmit");
        phone.WaitFor("[snackbar] Choose the type of your request.");
        Assert.Equal("No type chosen.", phone.Text("editorDescription"));
        Assert.Empty(session.State.ServiceRequests);
    }

    [Fact]
    public void AChosenLanguageIsKeptAndTheAppStartsInItNextTime()
    {
        using var session = OnSettings();
        var shell = session.Phone.Run(() => Application.Current.MainPage);
        // The queued ar-AE answer picks that entry from the sheet. The app replaces MainPage with
        // a new shell and stores the code in Settings and AppShell.
        session.Phone.Answer("ar-AE");
        session.Phone.Tap("Language");
        session.Phone.WaitFor("[sheet] Choose Language: English (en-GB) | العربية (ar-AE) [Cancel]");
        session.Phone.WaitUntil(() => Application.Current.MainPage != shell && session.Phone.Page is DashboardPage);
        Assert.Equal(("ar-AE", "ar-AE", "ar-AE"), session.Phone.Run(() => (AppResources.Culture.Name, Settings.CustomLanguageCode, AppShell.LanguageCode)));

        // After a restart the login page already uses the stored language.
        session.Restart();
        session.Phone.WaitFor("[page] LoginPage");
        Assert.Equal(("ar-AE", "ar-AE"), session.Phone.Run(() => (AppResources.Culture.Name, AppShell.LanguageCode)));
        Assert.Equal("تسجيل الدخول", session.Phone.Text("btnAuthenticate"));
    }

    [Fact]
    public void TheLanguageInUseOrCancelRebuildsNothing()
    {
        using var session = OnSettings();
        var shell = session.Phone.Run(() => Application.Current.MainPage);
        // Picking the current language and then cancelling must keep the same shell instance and
        // no stored custom code. The sleep allows a late rebuild to show before Assert.Same.
        session.Phone.Answer("en-GB");
        session.Phone.Tap("Language");
        session.Phone.WaitFor("[sheet] Choose Language");
        session.Phone.Answer("cancel");
        session.Phone.Tap("Language");
        session.Phone.WaitUntil(() => session.Phone.Screen.Count(l => l.StartsWith("[sheet] Choose Language")) == 2);
        Thread.Sleep(300);
        Assert.Same(shell, session.Phone.Run(() => Application.Current.MainPage));
        Assert.Equal(("en-GB", ""), session.Phone.Run(() => (AppResources.Culture.Name, Settings.CustomLanguageCode)));
    }

    [Fact]
    public void DeregisteringTheDeviceSignsOutWithTheServersMessage()
    {
        using var session = OnSettings();
        // Accepting sends the deregistration. The server records this device's reference as
        // inactive N for party 1001 and revokes every token.
        session.Phone.Answer("accept");
        session.Phone.Tap("Deregister this device");
        session.Phone.WaitFor("[dialog] " + AppResources.DeregisterDeviceHeading);
        session.Phone.WaitFor("[snackbar] This device has been deregistered.");
        session.Phone.WaitUntil(() => session.Phone.Page is LoginPage);
        var deregistration = Assert.Single(session.State.Deregistrations);
        Assert.Equal((session.Phone.Run(() => Settings.DeviceReference), "N", "1001"), (deregistration.DeviceRef, deregistration.Active, deregistration.PartyId));
        Assert.All(session.State.Tokens, t => Assert.True(t.Revoked));
    }

    [Fact]
    public void DeregisteringDeclinedSendsNothing()
    {
        using var session = OnSettings();
        session.Phone.Answer("cancel");
        session.Phone.Tap("Deregister this device");
        session.Phone.WaitFor("[dialog] " + AppResources.DeregisterDeviceHeading);
        // The sleep gives a wrongly sent request time to arrive before the check that none did.
        Thread.Sleep(300);
        Assert.Empty(session.State.Deregistrations);
        Assert.IsType<SettingsPage>(session.Phone.Page);
    }

    [Fact]
    public void LogOffKeepsTheFingerprintSignInAndSignOutClearsIt()
    {
        using var session = new Session();
        var phone = session.Phone;
        session.SignIn();
        phone.WaitUntil(() => phone.Page is DashboardPage);
        // Fingerprint sign-in is enabled first so the difference between the two exits can be
        // seen.
        phone.WaitUntil(() => phone.Find<SfPopup>("alertWithIcon").IsVisible);
        phone.Tap(AppResources.LogBioYes);
        phone.WaitFor("[snackbar] " + AppResources.BiometricsConfirmation);
        GoToSettings(phone);

        phone.Answer("accept");
        // The page's only ImageButton is the log-off button, found by type and clicked through
        // IButtonController.
        phone.Run(() => ((IButtonController)((IVisualTreeElement)phone.Page).GetVisualTreeDescendants().OfType<ImageButton>().Single()).SendClicked());
        phone.WaitFor("[dialog] Log Off");
        // Log off leads to LoggedInPage, where btnAuthenticate signs back in.
        phone.WaitUntil(() => phone.Page is LoggedInPage);

        phone.Tap("btnAuthenticate");
        GoToSettings(phone);
        phone.Answer("accept");
        phone.Tap(AppResources.SignOutText);
        phone.WaitFor("[dialog] Sign Out");
        phone.WaitUntil(() => phone.Page is LoginPage);
        // Sign out removes biometric_enabled entirely and revokes every token.
        Assert.Null(phone.Run(() => SecureStorage.Default.GetAsync("biometric_enabled").Result));
        Assert.All(session.State.Tokens, t => Assert.True(t.Revoked));
    }

    [Fact]
    public void TermsAndPrivacyOpenTheirAddresses()
    {
        using var session = OnSettings();
        // Each link opens its address in the browser.
        session.Phone.Tap(AppResources.TermsText);
        session.Phone.WaitFor("[browser] https://www.example.com/terms");
        session.Phone.Tap(AppResources.PrivacyPolicyText);
        session.Phone.WaitFor("[browser] https://www.example.com/privacy");
    }
}
