namespace Tally.Engage.Models
{
    /// <summary>
    /// Adds a request Mode string to BaseModel; several other request types declare their own Mode
    /// instead of deriving from this.
    /// </summary>
    public class BaseModelNew : BaseModel
    {
        /// <summary>
        ///    Mode of the request
        /// </summary>
        public string? Mode { get; set; }
    }
}
