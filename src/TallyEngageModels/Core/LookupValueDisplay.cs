/*
 * Pairs a string Code with a Value of any type for lookups.
 */
namespace Tally.Engage.Models.Core
{
    public class LookupValueDisplay
    {
        public object? Value { get; set; }
        public string? Code { get; set; }
    }
}
