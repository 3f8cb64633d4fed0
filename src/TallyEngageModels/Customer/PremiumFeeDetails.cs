/*
 * Premium fee display data, with the charge as decimal and the messages as text.
 * PremiumFeeDetailsResponse pairs it with the shared ResponseMessage.
 */
namespace Tally.Engage.Models.Customer
{
    public class PremiumFeeDetails
    {
        public string? DisplayPremiumFee { get; set; }
        public decimal ChargeAmount { get; set; }
        public string? DisconnectionMessage { get; set; }
        public string? PremiumMessage { get; set; }
    }

    public class PremiumFeeDetailsResponse : Response
    {
        public PremiumFeeDetails Result { get; set; }
    }
}
