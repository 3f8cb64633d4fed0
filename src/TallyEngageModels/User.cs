/*
 * Application user with names, email, party id and code, account name, and password-change and
 * first-mobile-login flags, on top of the Id and audit stamps from BaseAuditEntity. PartyId is an
 * int here, while BaseModel carries it as a string.
 */
using System.Security.Principal;

namespace Tally.Engage.Models
{
    public class User : BaseAuditEntity
    {
        #region Public Properties

        #nullable disable
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public int PartyId { get; set; }
        public string PartyCode { get; set; }
        public string AccountName { get; set; }
        public bool IsPassChange { get; set; }
        public bool? IsFirstMobileLogin { get; set; }    
        #nullable restore
       
        #endregion Public Properties

    }
}
