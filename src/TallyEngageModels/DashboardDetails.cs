/*
 * Groups one Invoice with one PremiumFeeDetails for the dashboard.
 */
using Tally.Engage.Models.Customer;

namespace Tally.Engage.Models
{
    public class DashBoardDetails
    {
        public Invoice InvoiceDetails { get; set; }
        public PremiumFeeDetails PremiumDetails { get; set; }      
    }
}
