namespace Tally.Engage.Models.Customer
{
    /// <summary>
    /// Carries the party to link together with that party's access code.
    /// </summary>
    public class LinkAccountRequest : BaseModel
    {
        /// <summary>
        /// Link Party Id of the Customer
        /// </summary>
        public string LinkPartyID { get; set; }
        /// <summary>
        /// Access Code of the Customer
        /// </summary>
        public string PartyCode { get; set; }
    }    
}
