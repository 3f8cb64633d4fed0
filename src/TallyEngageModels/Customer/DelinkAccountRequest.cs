/*
 * Delink request that nests party ids two levels deep: DelinkAccountRequest holds
 * DelinkedAccounts, which holds a list of DelinkedAccount, each with one DelinkPartyID.
 */
using System.Collections.Generic;

namespace Tally.Engage.Models.Customer
{
    public class DelinkAccountRequest : BaseModel
    {
        public DelinkedAccounts DelinkedAccounts { get; set; }
    }

    public class DelinkedAccounts
    {
        public List<DelinkedAccount> DelinkedAccount { get; set; }
    }

    public class DelinkedAccount
    {
        public string DelinkPartyID { get; set; }
    }

}
