/*
 * Pairs a BaseModel with a PremiumFeeRequest, which itself extends BaseModel.
 */
using Tally.Engage.Models.Customer;

namespace Tally.Engage.Models
{
    public class DashBoardRequest
    {
        public BaseModel BaseDetails { get; set; }
        public PremiumFeeRequest PremiumRequest { get; set; }
    }
}
