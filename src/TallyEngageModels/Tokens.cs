/*
 * Adds access and refresh tokens to the inherited login credentials.
 */
namespace Tally.Engage.Models
{
    public class Tokens : LoginCredentials
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
