/*
 * These tests drive the whole app through a Session and its Phone. Each test signs in, waits for
 * the dashboard and reaches a page by tapping or by Shell routes. It then types into and taps
 * named controls and waits for logged page, snackbar or dialog lines. It checks both the controls
 * and the stored data in session.State. The helpers read elements only inside phone.Run. The xUnit
 * collection attribute groups these tests so they do not run in parallel with one another.
 */
using AlleRix.Resources.Languages;
using PhoneHost;
using Tally.Engage.Models.Customer;

namespace AlleRix.Tests;

/// <summary>My profile, change password and manage linked accounts, run from sign-in.</summary>
[Collection("app")]
public class AccountTests
{
    /// <summary>
    /// By default this signs in as the demo user. It returns only once the dashboard page is
    /// logged, so every test starts from the dashboard. Callers dispose the session with using.
    /// </summary>
    static Session SignedIn(string login = "demo", string password = "Demo@1234")
    {
        var session = new Session();
        session.SignIn(login, password);
        session.Phone.WaitFor("[page] DashboardPage");
        return session;
    }

    /// <summary>Opens the settings tab and taps one of its items.</summary>
    static Phone OpenSetting(Session session, string item, string page)
    {
        var phone = session.Phone;
        phone.Run(() => Shell.Current.GoToAsync("//settings"));
        phone.WaitFor("[page] SettingsPage");
        phone.Tap(item);
        phone.WaitFor("[page] " + page);
        return phone;
    }

    static bool Enabled(Phone phone, string name) => phone.Run(() => phone.Find<VisualElement>(name).IsEnabled);
    static bool Visible(Phone phone, string name) => phone.Run(() => phone.Find<VisualElement>(name).IsVisible);
    /// <summary>
    /// Find&lt;Behavior&gt; yields the base Behavior type, which has no IsValid, so the property is
    /// read by reflection. A validator without that property would throw here.
    /// </summary>
    static bool Valid(Phone phone, string validator) => phone.Run(() =>
    {
        var behavior = phone.Find<Behavior>(validator);
        return (bool)behavior.GetType().GetProperty("IsValid").GetValue(behavior);
    });

    /// <summary>The Delink button of the row the list shows for the account.</summary>
    static Button DelinkButton(Phone phone, string accountNumber) => phone.Run(() =>
    {
        var list = phone.Find<CollectionView>("LinkedAccountsCollection");
        // A fresh row is built from the list's ItemTemplate and bound to the chosen account,
        // rather than the on-screen row being found. Its button's visibility therefore reflects
        // that account's bindings. Single assumes the template holds exactly one Button.
        var row = (View)list.ItemTemplate.CreateContent();
        row.BindingContext = ((IEnumerable<AccountModel>)list.ItemsSource).First(a => a.AccNumber == accountNumber);
        return row.GetVisualTreeDescendants().OfType<Button>().Single();
    });

    static string[] Listed(Phone phone) => phone.Run(() =>
        ((IEnumerable<AccountModel>)phone.Find<CollectionView>("LinkedAccountsCollection").ItemsSource).Select(a => a.AccNumber).ToArray());

    [Fact]
    public void MyProfileShowsTheDetailsReadOnlyAndEditProfileSavesThem()
    {
        using var session = SignedIn();
        var phone = OpenSetting(session, "gridMyProf", "MyProfilePage");
        phone.WaitUntil(() => phone.Text("txtAccountNameEn") == "Dana Mansour");
        Assert.Equal("dana.mansour@example.com", phone.Text("entryEmail"));
        Assert.False(Enabled(phone, "entryEmail"));
        // This user holds an Emirates ID, so the Emirates block shows and the passport block stays
        // hidden. The passport holder's test checks the reverse.
        Assert.True(Visible(phone, "stackEmirates"));
        Assert.False(Visible(phone, "stackPassport"));
        Assert.Equal("784 1985 1234567 1", phone.Text("txtEmiratesId"));
        Assert.Equal(new DateTime(2027, 3, 15), phone.Run(() => phone.Find<DatePicker>("pickerDate").Date));

        // Edit mode enables the email, but the language picker stays disabled.
        phone.Tap(AppResources.EditProfileText);
        Assert.True(Enabled(phone, "entryEmail"));
        Assert.False(Enabled(phone, "pickerLanguage"));
        phone.Type("entryEmail", "dana.new@example.com");
        phone.Tap("btnSave");
        phone.WaitFor("[snackbar] Your details have been updated.");
        // The saved email reaches the stored details of party 1001, the demo user's party.
        Assert.Equal("dana.new@example.com", session.State.Party(1001).Details.Email);
    }

    [Fact]
    public void EditProfileOfAPassportHolderWithAnEmptyAddressAndAMalformedEmailSendsNothing()
    {
        using var session = SignedIn("omar", "Omar@5678");
        // Entering through the edit-profile item opens the same page already editable, with no
        // Edit tap needed.
        var phone = OpenSetting(session, "gridEditProf", "MyProfilePage");
        phone.WaitUntil(() => phone.Text("txtPassport") == "N1234567");
        Assert.False(Visible(phone, "stackEmirates"));
        Assert.True(Enabled(phone, "entryEmail"));
        phone.Type("entryEmail", "omar@example");
        phone.Type("entryPostalAddress", "");
        phone.Tap("btnSave");
        // A malformed email and an emptied address block the save. Both validators read false, and
        // the stored email keeps its old value.
        phone.WaitFor("[snackbar] " + AppResources.RequiredFieldsDesc);
        Assert.False(Valid(phone, "EmailValidator"));
        Assert.False(Valid(phone, "RequiredAddressValidator"));
        Assert.Equal("omar.haddad@example.com", session.State.Party(1003).Details.Email);
    }

    [Fact]
    public void ChangedPasswordIsTheOneThatSignsIn()
    {
        using var session = SignedIn();
        var phone = OpenSetting(session, "gridChangePass", "ChangePasswordPage");
        phone.Type("entryCurrentPassword", "Demo@1234");
        phone.Type("entryNewPassword", "Fresh#2025");
        phone.Type("entryConfirmPassword", "Fresh#2025");
        phone.Tap("btnSubmit");
        phone.WaitFor("[snackbar] Your password has been changed.");

        // Restarting and signing in with the new password shows the change was stored, not just
        // shown.
        session.Restart();
        session.SignIn("demo", "Fresh#2025");
        session.Phone.WaitFor("[page] DashboardPage");
    }

    [Fact]
    public void ChangePasswordSendsOnlyFilledMatchingFieldsAndShowsTheServersRefusal()
    {
        using var session = SignedIn();
        var phone = OpenSetting(session, "gridChangePass", "ChangePasswordPage");
        phone.Tap("btnSubmit");
        phone.WaitFor("[snackbar] " + AppResources.RequiredFieldsDesc);

        phone.Type("entryCurrentPassword", "Demo@1234");
        phone.Type("entryNewPassword", "Fresh#2025");
        // The confirmation differs only in case, which is enough to show the mismatch label.
        phone.Type("entryConfirmPassword", "fresh#2025");
        phone.Tap("btnSubmit");
        Assert.True(Visible(phone, "lblPasswordMismatch"));

        // This relies on Type replacing the field's text, so the confirmation now matches again.
        // Only the wrong current password remains, and the server's refusal leaves the stored
        // password unchanged.
        phone.Type("entryCurrentPassword", "Wrong#2025");
        phone.Type("entryConfirmPassword", "Fresh#2025");
        phone.Tap("btnSubmit");
        phone.WaitFor("[snackbar] The current password is incorrect.");
        Assert.Equal("Demo@1234", session.State.User("demo").Password);
    }

    [Fact]
    public void LinkedAccountsFromTheDashboardLinkAndDelinkAfterConfirming()
    {
        using var session = SignedIn();
        var phone = session.Phone;
        phone.Tap("lblViewAndManageLinkAccounts");
        phone.WaitFor("[page] ManageLinkedAccounts");
        phone.WaitUntil(() => Listed(phone).Length == 2);
        // 300100101 is the user's own account, so its row hides the Delink button.
        Assert.False(DelinkButton(phone, "300100101").IsVisible);

        phone.Type("AccountNumberEntry", "300100303");
        phone.Tap("btnLinkAccount");
        phone.WaitFor("[snackbar] Account 300100303 is now linked.");
        phone.WaitUntil(() => Listed(phone).Contains("300100303"));

        var delink = DelinkButton(phone, "300100202");
        Assert.True(delink.IsVisible);
        // The answer is given before the click, because the click raises the confirmation dialog
        // that consumes it.
        phone.Answer("accept");
        // Clicking through IButtonController runs the detached row's button against that account
        // without the row being on screen.
        phone.Run(() => ((IButtonController)delink).SendClicked());
        phone.WaitFor("[dialog] Delink account 300100202?");
        phone.WaitFor("[snackbar] Account 300100202 is no longer linked.");
        phone.WaitUntil(() => Listed(phone).SequenceEqual(["300100101", "300100303"]));
        // After linking 300100303 and delinking 300100202, only party 1003 remains linked to party
        // 1001.
        Assert.Equal([1003], session.State.Party(1001).Linked);
    }

    [Fact]
    public void LinkedAccountsFromSettingsRefuseAnEmptyNumberAndKeepADeclinedDelink()
    {
        using var session = SignedIn();
        var phone = OpenSetting(session, "gridManageLinkedAccounts", "ManageLinkedAccounts");
        phone.WaitUntil(() => Listed(phone).Length == 2);
        phone.Tap("btnLinkAccount");
        phone.WaitFor("[snackbar] " + AppResources.EnterValidAccountText);

        phone.Type("AccountNumberEntry", "300100101");
        phone.Tap("btnLinkAccount");
        phone.WaitFor("[snackbar] This is your own account; it cannot be linked to itself.");

        phone.Answer("cancel");
        phone.Run(() => ((IButtonController)DelinkButton(phone, "300100202")).SendClicked());
        phone.WaitFor("[dialog] Delink account 300100202?");
        // A declined dialog logs nothing further to wait for, so the test pauses to let any delink
        // run before asserting that nothing changed.
        Thread.Sleep(500);
        // Party 1002 is the account 300100202, still linked.
        Assert.Equal([1002], session.State.Party(1001).Linked);
        Assert.Equal(["300100101", "300100202"], Listed(phone));
    }
}
