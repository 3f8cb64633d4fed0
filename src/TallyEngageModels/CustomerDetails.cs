/*
 * Full customer profile on top of BaseModel: account number and name, postal and street addresses,
 * phone, mobile, email, language preference, and CustId type, code and date, all as nullable
 * strings. AccountName and PostalAddress each sit beside an Alt-suffixed field. SitesList and
 * ContactsList are nullable sequences of Site and Contact, so callers must handle null as well as
 * empty. MoveOutPageData carries one of these.
 */
using System.Collections.Generic;

namespace Tally.Engage.Models
{
    public class CustomerDetails : BaseModel
    {
        public string? AccountNo { get; set; }
        public string? AccountName { get; set; }
        public string? AccountNameAlt { get; set; }
        public string? PostalAddress { get; set; }
        public string? PostalAddressAlt { get; set; }
        public string? PhoneNo { get; set; }
        public string? MobileNo { get; set; }
        public string? Email { get; set; }
        public string? Address { get; set; }
        public string? Suburb { get; set; }
        public string? CityTown { get; set; }
        public string? State { get; set; }
        public string? PreferredLanguage { get; set; }
        public string? PreferredLanguageCode { get; set; }
        public string? CustIdType { get; set; }
        public string? CustIdCode { get; set; }
        public string? CustIdDate { get; set; }
        public IEnumerable<Site>? SitesList { get; set; }
        public IEnumerable<Contact>? ContactsList { get; set; }

    }
}
