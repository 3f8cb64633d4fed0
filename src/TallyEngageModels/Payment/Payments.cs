/*
 * Payment provider output in XML, query-string and value forms, with a form URL and a result code
 * and message, all as nullable strings.
 */
namespace Tally.Engage.Models.Payment
{
    public class Payments
    {
        public string? ProviderName { get; set; }
        public string? OutputXML { get; set; }
        public string? OutputQueryStrings { get; set; }
        public string? OutputValue { get; set; }
        public string? FormUrl { get; set; }
        public string? Code { get; set; }
        public string? Message { get; set; }
    }
}
