/*
 * Password-change request that adds old and new passwords, login and access code to the BaseModel
 * fields, with nullable annotations switched off.
 */
namespace Tally.Engage.Models.Customer
{
    public class ChangePasswordRequest : BaseModel
    {
        #nullable disable
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string OSSLogin { get; set; }
        public string AccessCode { get; set; }
        #nullable restore
    }

}
