/*
 * Holds one account's display values, including the outstanding total as text, plus an IsEnabled
 * flag, on the CommunityToolkit ObservableObject base.
 */
using CommunityToolkit.Mvvm.ComponentModel;


namespace Tally.Engage.Models.Customer
{
    public class AccountModel : ObservableObject
    {
        public string? AccNumber { get; set; }
        public string? AccountId { get; set; }
        public string? SupplyAddress { get; set; }
        public string? AccountTypeWithSiteStatus { get; set; }
        public string? TotalOutstanding { get; set; }
        public bool IsEnabled { get; set; }
    }
}
