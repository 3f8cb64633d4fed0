/*
 * NOC request date, valid flag and expiry date, all as strings. NOCExpiryDetailsResponse wraps
 * these with a ResponseMessage.
 */
namespace Tally.Engage.Models.NOC
{
    public class NOCExpiryDetails
    {
        public string? NOCRequestDate { get; set; }
        public string? NOCValid { get; set; }
        public string? NOCExpiryDate { get; set; }
    }

    public class NOCExpiryDetailsResponse : Response
    {
        public NOCExpiryDetails Result { get; set; }
    }
}
