/*
 * Residential status of one account, with every id nullable. AccountId is text while the other ids
 * are int, and ResidentialStatusResponse wraps it with a ResponseMessage.
 */
namespace Tally.Engage.Models.Customer
{
    public class ResidentialStatus
    {
        public int? CustomerAccountId { get; set; }
        public int? PartyId { get; set; }
        public string? AccountId { get; set; }
        public int? SiteId { get; set; }
        public string? StatusCode { get; set; }
    }

    public class ResidentialStatusResponse : Response
    {
        public ResidentialStatus Result { get; set; }
    }
}
