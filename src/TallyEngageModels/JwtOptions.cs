/*
 * JWT settings: signing secret, token lifetime in minutes, and issuer name.
 */
namespace Tally.Engage.Models
{
    public class JwtOptions
    {
        public string? SecretKey { get; set; }

        public int ExpiryMinutes { get; set; }

        public string? Issuer { get; set; }

    }
}
