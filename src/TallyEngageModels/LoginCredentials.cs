/*
 * Login request that adds a login name and password to the device details.
 */
namespace Tally.Engage.Models
{
    public class LoginCredentials : DeviceDetails
    {
        public string? OSSLogin { get; set; }
        public string? Password { get; set; }
    }
}
