/*
 * Premium fee query whose Premium defaults to "N" and whose Mode defaults to "RET".
 */
namespace Tally.Engage.Models.Customer
{
    public class PremiumFeeRequest : BaseModel
    {
        public string Premium { get; set; } = "N";
        public string Mode { get; set; } = "RET";
    }
}
