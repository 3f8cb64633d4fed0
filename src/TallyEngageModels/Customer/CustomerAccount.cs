/*
 * Account summary with a long id, account number and names as text, and the balance as decimal.
 */
namespace Tally.Engage.Models.Customer
{
    public class CustomerAccount
    {
        public long AccountId { get; set; }

        public string AccountNo { get; set; }

        public string AccountName { get; set; }

        public string AccountNameAlt { get; set; }
        public decimal CustomerBalance { get; set; }

    }
}
