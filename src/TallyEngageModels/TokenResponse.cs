/*
 * Holds an access token and a refresh token as strings.
 */
namespace Tally.Engage.Models
{
    public class TokenResponse
    {
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }

}
