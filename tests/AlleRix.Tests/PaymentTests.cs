/*
 * Exercises paying the signed-in account and paying linked accounts, from the dashboard buttons to
 * the gateway opening in a browser. Each test then checks which payment requests the test server
 * recorded. OpenPayment can mark the account's first site disconnected before sign-in, which is
 * what makes the after-hours reconnection option appear. TypeAmount and Shown reach what a plain
 * Find would miss or misjudge: the numeric entry inside a list card, and visibility inherited from
 * hidden parents.
 */
using AlleRix.Resources.Languages;
using PhoneHost;
using Syncfusion.Maui.Inputs;
using Tally.Engage.Models.Customer;

namespace AlleRix.Tests;

/// <summary>Pay this account and pay linked accounts, run from sign-in.</summary>
[Collection("app")]
public class PaymentTests
{
    /// <summary>Signs in as demo and opens Pay This Account once its invoice has loaded.</summary>
    static Session OpenPayment(bool disconnected = false)
    {
        var session = new Session();
        if (disconnected)
            session.State.Data.Parties.First(p => p.Code == "300100101").Sites[0].Status = "Disconnected";
        session.SignIn();
        session.Phone.WaitFor("[page] DashboardPage");
        session.Phone.Tap("btnPaynow");
        session.Phone.WaitFor("[page] PaymentPage");
        // 468.20 is this account's balance; waiting for it ensures the invoice has loaded.
        session.Phone.WaitUntil(() => session.Phone.Text("lblMainAmountDueValue") == "468.20");
        return session;
    }

    /// <summary>Types into the invoice card's amount, built as the list builds its row.</summary>
    static void TypeAmount(Phone phone, double amount) => phone.Run(() =>
    {
        // The page has exactly one CollectionView. A card is built from its template and bound to
        // the first item. Setting the SfNumericEntry value then writes through the binding into
        // that item, which is what the page totals.
        var list = phone.Page.GetVisualTreeDescendants().OfType<CollectionView>().Single();
        var card = (View)list.ItemTemplate.CreateContent();
        card.BindingContext = ((System.Collections.IList)list.ItemsSource)[0];
        card.GetVisualTreeDescendants().OfType<SfNumericEntry>().Single().Value = amount;
    });

    static bool Shown(Phone phone, string name) => phone.Run(() =>
    {
        // A view counts as shown only if it and every visual parent are visible; IsVisible alone
        // stays true inside a hidden container.
        Element view = phone.Find<View>(name);
        for (; view is VisualElement v; view = view.Parent)
            if (!v.IsVisible) return false;
        return true;
    });

    [Fact]
    public void AfterHoursAddsThePremiumAndCompletePaymentOpensTheGateway()
    {
        // With the site disconnected, the after-hours option is offered.
        using var session = OpenPayment(disconnected: true);
        var phone = session.Phone;
        const string premium = "Same-day reconnection adds a premium charge of 150.00 AED.";
        Assert.True(Shown(phone, "rbAfter"));
        GridLength PremiumRow() => phone.Run(() => phone.Find<RowDefinition>("FirstRowDefinition").Height);

        // After hours adds the 150.00 premium: 468.20 + 150.00 = 618.20, with the premium note
        // shown and its row sized Auto. Next day drops both and collapses the row to zero height.
        phone.Tap("rbAfter");
        phone.WaitUntil(() => phone.Text("lblMainAmountDueValue") == "618.20");
        Assert.NotNull(phone.Find<Label>(premium));
        Assert.Equal(GridLength.Auto, PremiumRow());
        phone.Tap("rbNext");
        phone.WaitUntil(() => phone.Text("lblMainAmountDueValue") == "468.20");
        // Find throws InvalidOperationException when no label has that text.
        Assert.Throws<InvalidOperationException>(() => phone.Find<Label>(premium));
        Assert.Equal(new GridLength(0), PremiumRow());

        // Coming back reloads from the first state: next day, plain balance, no premium.
        phone.Tap("rbAfter");
        phone.WaitUntil(() => phone.Text("lblMainAmountDueValue") == "618.20");
        // Leaving and returning resets the choice. The sleep lets any late update arrive before
        // the check that the premium stayed away.
        phone.Run(() => Shell.Current.GoToAsync("//main/home"));
        phone.WaitUntil(() => phone.Page is Views.Home.DashboardPage);
        phone.Run(() => Shell.Current.GoToAsync("//main/payment"));
        phone.WaitUntil(() => phone.Page is Views.Payment.PaymentPage && phone.Text("lblMainAmountDueValue") == "468.20");
        Thread.Sleep(300);
        Assert.Equal(("468.20", true, false), phone.Run(() => (phone.Text("lblMainAmountDueValue"), phone.Find<RadioButton>("rbNext").IsChecked, ((ViewModels.PaymentViewModel)phone.Page.BindingContext).IsAfterHours)));
        Assert.Throws<InvalidOperationException>(() => phone.Find<Label>(premium));

        phone.Tap("rbAfter");
        phone.WaitUntil(() => phone.Text("lblMainAmountDueValue") == "618.20");
        // A typed 500 replaces the due total, and the request still carries premium Y with 500 for
        // the one account.
        TypeAmount(phone, 500);
        Assert.Equal("500.00", phone.Text("lblMainAmountDueValue"));
        phone.Tap("btnPay");
        Assert.Contains("/gateway/PAY", phone.WaitFor("[browser]"));
        var order = Assert.Single(session.State.PaymentRequests);
        Assert.Equal("Y", order.Premium);
        Assert.Equal(("300100101", 500m), (order.Accounts.Single().Party.Code, order.Accounts.Single().Amount));
    }

    [Fact]
    public void ARefusedPaymentShowsTheServersMessage()
    {
        using var session = OpenPayment();
        var phone = session.Phone;
        // Without a disconnected site the option stays hidden.
        Assert.False(Shown(phone, "rbAfter"));
        // An amount of 0 goes to the server, whose refusal names the allowed range; no payment
        // request is recorded.
        TypeAmount(phone, 0);
        phone.Tap("btnPay");
        phone.WaitFor("[dialog] Error: Enter an amount above 0.00 and up to 468.20 AED for account 300100101.");
        phone.Answer("accept");
        Assert.Empty(session.State.PaymentRequests);
    }

    [Fact]
    public void APaymentRequestWithoutAnAnswerShowsTheGeneralError()
    {
        using var session = OpenPayment();
        try
        {
            // The address is not the test server, so the request gets no answer and the general
            // error text shows. finally points the app back at the test server's first URL.
            Environment.SetEnvironmentVariable("ALLERIX_API_URL", "http://127.0.0.1:9/api");
            session.Phone.Tap("btnPay");
            session.Phone.WaitFor("[dialog] Error: " + AppResources.ExceptionDesc);
            session.Phone.Answer("accept");
        }
        finally
        {
            Environment.SetEnvironmentVariable("ALLERIX_API_URL", session.Server.Urls.First() + "/api");
        }
    }

    [Fact]
    public void PayLinkedAccountsTotalsTheChosenAmountsAndPaysThemInOneRequest()
    {
        using var session = new Session();
        var phone = session.Phone;
        session.SignIn();
        phone.WaitFor("[page] DashboardPage");
        phone.Tap("btnPayLinkedAccounts");
        phone.WaitFor("[page] PayLinkedAccountPage");
        // Both accounts start fully chosen: 468.20 for this account plus 1230.65 for the linked
        // one gives 1698.85.
        phone.WaitUntil(() => phone.Text("lblTotalAmountToPay") == "1698.85 AED");
        var rows = phone.Run(() => phone.Page.GetVisualTreeDescendants().OfType<Grid>().Where(g => g.BindingContext is AccountModel).ToList());
        Assert.Equal(["300100101", "300100202"], phone.Run(() => rows.Select(r => ((AccountModel)r.BindingContext).AccNumber).ToArray()));
        CheckBox Box(int row) => rows[row].Children.OfType<CheckBox>().Single();

        // Setting the second row to 100 gives 468.20 + 100.00 = 568.20.
        phone.Run(() => rows[1].Children.OfType<Entry>().Single().Text = "100");
        phone.WaitUntil(() => phone.Text("lblTotalAmountToPay") == "568.20 AED");
        // The first select-all tap clears both boxes and the total. The second rechecks both and
        // keeps the 100 typed earlier.
        phone.Tap("chkSelectAll");
        phone.WaitUntil(() => phone.Text("lblTotalAmountToPay") == "0.00 AED" && !Box(0).IsChecked && !Box(1).IsChecked);
        phone.Tap("chkSelectAll");
        phone.WaitUntil(() => phone.Text("lblTotalAmountToPay") == "568.20 AED");
        // Unchecking the first account leaves only 100.00.
        phone.Run(() => Box(0).IsChecked = false);
        phone.WaitUntil(() => phone.Text("lblTotalAmountToPay") == "100.00 AED");

        phone.Tap("btnPay");
        Assert.Contains("/gateway/PAY", phone.WaitFor("[browser]"));
        var order = Assert.Single(session.State.PaymentRequests);
        Assert.Equal(("300100202", 100m), (order.Accounts.Single().Party.Code, order.Accounts.Single().Amount));

        // Once the gateway has taken everything, coming back from it shows no accounts and no total.
        foreach (var party in session.State.Data.Parties.Where(p => p.Code is "300100101" or "300100202"))
            party.Payments.Add(new MobileApi.Entry { Id = 89000 + party.Id, Day = 1, Amount = party.Balance, Method = "Card" });
        // Payments equal to each balance settle both accounts. Replaying disappearing and
        // appearing reloads the page as a return from the gateway would; it then shows no rows, an
        // empty total and a stored total due of 0.
        phone.Run(() => { var page = (IPageController)phone.Page; page.SendDisappearing(); page.SendAppearing(); });
        phone.WaitUntil(() => phone.Page is Views.Payment.PayLinkedAccountPage && !phone.Page.GetVisualTreeDescendants().Any(v => v is Grid { BindingContext: AccountModel }));
        Assert.Equal(("", "0"), phone.Run(() => (phone.Text("lblTotalAmountToPay"), Settings.TotalAccountDue)));
    }
}
