namespace Tally.Engage.Models
{
    /// <summary>
    /// Common request context sent with most requests; every field is an optional string, so
    /// callers must handle null for each one.
    /// </summary>
    public class BaseModel
    {
        /// <summary>
        ///     Unique identifier of the device
        /// </summary>
        public string? DeviceID { get; set; }
        /// <summary>
        ///     Language Localization
        /// </summary>
        public string? LanguageCode { get; set; }
        /// <summary>
        ///     Brand Name
        /// </summary>
        public string? BrandCode { get; set; }
        /// <summary>
        ///    Party Id of the Customer
        /// </summary>
        public string? PartyId { get; set; }

    }    
}
