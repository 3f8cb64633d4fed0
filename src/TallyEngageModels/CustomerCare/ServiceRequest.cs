/*
 * Service request that adds a type, a free-text body and an EmailCustCopy string to the BaseModel
 * fields.
 */
namespace Tally.Engage.Models.CustomerCare
{
    public class ServiceRequest : BaseModel
    {
        /// <summary>
        /// Request type id
        /// </summary>
        public string? RequestType { get; set; }
        public string? RequestBody { get; set; }
        public string? EmailCustCopy { get; set; }

    }
}
