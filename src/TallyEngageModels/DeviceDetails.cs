/*
 * Adds app version and device model, version, platform and idiom strings to BaseModel, and
 * LoginCredentials builds on it.
 */
namespace Tally.Engage.Models
{
    public class DeviceDetails : BaseModel
    {
        public string? AppVersion { get; set; }
        public string? DeviceModel { get; set; }
        public string? DeviceVersion { get; set; }
        public string? DevicePlatform { get; set; }
        public string? DeviceIdiom { get; set; }
    }
}
