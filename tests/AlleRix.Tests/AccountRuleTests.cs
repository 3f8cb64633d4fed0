/*
 * Each validation behavior is attached to a bare Entry and driven by setting Text, with no page or
 * session involved. IsValid is checked both as the text changes and after RefreshValidation.
 */
namespace AlleRix.Tests;

/// <summary>The field rules the profile, change-password and NOC pages rest on.</summary>
public class AccountRuleTests
{
    /// <summary>
    /// Adds the behavior to the entry and hands the same instance back, so a test can set Text on
    /// the entry and then read IsValid from the behavior.
    /// </summary>
    static T On<T>(Entry entry, T behavior) where T : Behavior<Entry>
    {
        entry.Behaviors.Add(behavior);
        return behavior;
    }

    [Fact]
    public void ConfirmationKeepingSpacesMustEqualThePasswordExactly()
    {
        var entry = new Entry();
        // With PreventTrim set, the trailing space in "Fresh#2025 " counts, so that text fails and
        // only the exact password passes.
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
        // An empty text is only checked here after RefreshValidation, while a null text set later
        // already reads as invalid.
        entry.Text = "";
        email.RefreshValidation();
        Assert.False(email.IsValid);
        entry.Text = null;
        Assert.False(email.IsValid);

        // With IsEmptyValid set, an entry whose text was never set passes on refresh.
        var optional = On(new Entry(), new EmailValidatorBehavior { IsEmptyValid = true });
        optional.RefreshValidation();
        Assert.True(optional.IsValid);
    }

    [Fact]
    public void LengthKeepsTypedTextUnderAnUnsetMaximumAndTakesANullText()
    {
        var entry = new Entry();
        var length = On(entry, new EntryLengthBehavior { MinLength = 3 });
        entry.Text = "ab";
        // The short text "ab" stays in the entry while it is marked invalid, and no maximum is
        // set.
        Assert.Equal(("ab", false), (entry.Text, length.IsValid));
        entry.Text = "abc";
        Assert.Equal(("abc", true), (entry.Text, length.IsValid));
        entry.Text = null;
        Assert.False(length.IsValid);
    }
}
