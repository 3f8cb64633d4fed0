/*
 * Groups contact details, service request type lookups, locale data and a currency format string.
 * The nested LocaleConfiguration holds language and culture Lookup lists and a country. Locale is
 * not nullable, unlike the other members, and it has no default instance.
 */
using System.Linq;
using Tally.Engage.Models.Core;
using Tally.Engage.Models.CustomerCare;

namespace Tally.Engage.Models.Mobile
{
    public class AuthenticatedConfiguration
    {
        public ContactUsDetails? ContactUsDetails { get; set; }
        public Lookup? ServiceRequestTypes { get; set; }
        public LocaleConfiguration Locale { get; set; }
        public string? CurrencyFormat { get; set; }

        public class LocaleConfiguration
        {
            public Lookup? Languages { get; set; }
            public Lookup? Cultures { get; set; }
            public string Country { get; set; }
        }
    }

   
}
