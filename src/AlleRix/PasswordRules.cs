/*
 * Bit flags for password checks that combine with bitwise OR. For example, MinLength | Numeric
 * equals 5.
 */
namespace AlleRix
{
    // password rules enum
    [Flags]
    public enum PasswordRules
    {
        None = 0,
        MinLength = 1,
        MaxLength = 2,
        Numeric = 4,
        UpperCase = 8,
        LowerCase = 16,
        SpecialChar = 32
    }
}
