/*
 * NOC request that adds a date string and an email to the BaseModel fields.
 */
namespace Tally.Engage.Models.NOC
{
    public class NOCRequest : BaseModel
    {
        public string? NocDate { get; set; }
        public string? EmailAddress { get; set; }
    }
}
