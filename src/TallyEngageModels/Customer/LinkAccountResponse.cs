/*
 * Holds two reply shapes: AccountResponse has a plain text ResultMsg, while LinkedAccountResponse
 * nests ResultMsg, then LinkedAccounts, then an Account array. LinkedAccounts gives the party, a
 * count of linked accounts and a total outstanding, and each Account carries its own ids, address,
 * type, site status and double amounts. Nothing in these types ties NumLinkedAccounts to the array
 * length.
 */
namespace Tally.Engage.Models.Customer
{
    public class AccountResponse
    {
        public string ResultCode { get; set; }

        public string ResultMsg { get; set; }
    }
    public class LinkedAccountResponse
    {
        public string ResultCode { get; set; }

        public ResultMsg ResultMsg { get; set; }
    }

    public class ResultMsg
    {
        public LinkedAccounts LinkedAccounts { get; set; }
    }

    public class LinkedAccounts
    {
        public long PartyId { get; set; }
        public long NumLinkedAccounts { get; set; }
        public double TotalOutstanding { get; set; } 
        public Account[] Account { get; set; }
    }

    public class Account
    {
        public long AccountNumber { get; set; }
        public long AccountId { get; set; }
        public string SupplyAddress { get; set; }
        public string AccountType { get; set; }
        public string SiteStatus { get; set; }
        public double TotalOutstanding { get; set; }
        public double TotalAmount { get; set; }
    }
}
