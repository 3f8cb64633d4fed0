namespace AlleRix.Tests;

[Collection("app")]
public class StartTests
{
    [Fact]
    public void SignedInUserSeesTheirAccountOnTheDashboard()
    {
        using var session = new Session();
        session.SignIn();
        session.Phone.WaitFor("[page] DashboardPage");
        session.Phone.WaitUntil(() => session.Phone.Text("lblAccountNumberValue")?.Contains("300100101") == true);
        Assert.Equal("Dana Mansour", session.Phone.Text("lblAccountNameValue"));
    }
}
