/*
 * A code and value pair, both nullable strings.
 */
namespace Tally.Engage.Models
{
    public class SystemParameter
    {
        public string? Code { get; set; }
        public string? Value { get; set; }
    }
}
