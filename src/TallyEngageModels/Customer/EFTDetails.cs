/*
 * Adds EFT beneficiary, approval and opt-out values, an IBAN and a bank code, all as strings, to
 * the BaseModel fields.
 */
namespace Tally.Engage.Models.Customer
{
    public class EFTDetails : BaseModel
    {
        public string EFTBeneficiary { get; set; }
        public string EFTBeneficiaryApproved { get; set; }
        public string EFTIBAN { get; set; }
        public string EFTBankCode { get; set; }
        public string EFTOptOut { get; set; }
    }
}
