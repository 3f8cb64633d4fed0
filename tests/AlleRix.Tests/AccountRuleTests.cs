namespace AlleRix.Tests;

/// <summary>The field rules the profile and change-password pages rest on.</summary>
public class AccountRuleTests
{
    static T On<T>(Entry entry, T behavior) where T : Behavior<Entry>
    {
        entry.Behaviors.Add(behavior);
        return behavior;
    }

    [Fact]
    public void ConfirmationKeepingSpacesMustEqualThePasswordExactly()
    {
        var entry = new Entry();
        var compare = On(entry, new CompareStringBehavior { PreventTrim = true, CompareValue = "Fresh#2025" });
        entry.Text = "Fresh#2025 ";
        compare.RefreshValidation();
        Assert.False(compare.IsValid);
        entry.Text = "Fresh#2025";
        compare.RefreshValidation();
        Assert.True(compare.IsValid);
    }

    [Fact]
    public void EmailIsCheckedAsItIsTypedAndOnRefresh()
    {
        var entry = new Entry();
        var email = On(entry, new EmailValidatorBehavior());
        entry.Text = "dana@example";
        Assert.False(email.IsValid);
        entry.Text = "Dana.New@Example.COM";
        Assert.True(email.IsValid);
        entry.Text = "";
        email.RefreshValidation();
        Assert.False(email.IsValid);
    }
}
