/*
 * Deregistration request that adds a device reference and an Active flag string.
 */
namespace Tally.Engage.Models.Customer
{
    public class DeregisterRequest : BaseModel
    {
        public string DeviceRef { get; set; }
        public string Active { get; set; }
    }
}
