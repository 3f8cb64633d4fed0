/*
 * Groups a residential status reply with optional customer details for the move-out page.
 */
using Tally.Engage.Models.Customer;

namespace Tally.Engage.Models.Mimo
{
    public class MoveOutPageData
    {
        public ResidentialStatusResponse CustomerResidentialStatus { get; set; }
        public CustomerDetails? Details { get; set; }
    }

}
