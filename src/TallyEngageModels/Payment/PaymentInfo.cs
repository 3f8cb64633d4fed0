/*
 * Payment info request with mode, amount and premium as strings.
 */
namespace Tally.Engage.Models.Payment
{
    public class PaymentInfo : BaseModel
    {
        public string? Mode { get; set;}
        public string? Amount { get; set; }
        public string? Premium { get; set; }
    }
}
