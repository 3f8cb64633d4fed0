/*
 * Describes one site of a customer account. Id and UtlAccountId are int; identifier, code titles,
 * address, price plan, customer type, status, metering, developer, project and ownership are
 * nullable strings. NSRD and AvgMonthlySpend are kept as text, so any numeric use needs parsing.
 * CustomerDetails holds a list of these.
 */
namespace Tally.Engage.Models
{
    public class Site
    {
        public int Id { get; set; }
        public string? Identifier { get; set; }
        public int UtlAccountId { get; set; }
        public string? Code { get; set; }
        public string? CodeTitle { get; set; }
        public string? CodeTitleEN { get; set; }
        public string? CodeDescription { get; set; }
        public string? Address { get; set; }
        public string? PricePlanCode { get; set; }
        public string? PricePlanDesc { get; set; }
        public string? CustomerTypeCode { get; set; }
        public string? Status { get; set; }
        public string? NSRD { get; set;}
        public string? AvgMonthlySpend { get; set;}
        public string? MeteringType { get; set; }
        public string? Developer { get; set; }
        public string? Project { get; set; }
        public string? Ownership { get; set; }
    }
    
}
