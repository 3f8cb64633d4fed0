/*
 * Customer-care contact data: phone, email, office hours, a three-line address, and web links for
 * terms, privacy, signup and password change, all as nullable strings. AuthenticatedConfiguration
 * exposes it as ContactUsDetails.
 */
namespace Tally.Engage.Models.CustomerCare
{
    public class ContactUsDetails
    {
        public string? PhoneNumber { get; set; }
        public string? Email { get; set; }
        public string? OfficeHours { get; set; }
        public string? Address1 { get; set; }
        public string? Address2 { get; set; }
        public string? Address3 { get; set; }
        public string? Website { get; set; }
        public string? TermsUrl { get; set; }
        public string? PrivacyUrl { get; set; }
        public string? SignupUrl { get; set; }
        public string? ChangePassUrl { get; set; }

    }
}
