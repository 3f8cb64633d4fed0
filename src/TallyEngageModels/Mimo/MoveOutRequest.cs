/*
 * Move-out request that adds mode, date and email as strings to the BaseModel fields.
 */
namespace Tally.Engage.Models.Mimo
{
    public class MoveOutRequest : BaseModel
    {
        public string? Mode { get; set; }
        public string? MoveOutDate { get; set; }
        public string? EmailAddress { get; set; }
    }


}
