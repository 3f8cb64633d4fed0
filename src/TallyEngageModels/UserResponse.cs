/*
 * Wraps a User result with optional Tokens and a ResponseMessage.
 */
namespace Tally.Engage.Models
{
    public class UserResponse : Response
    {     
        public User Result { get; set; }
        #nullable enable
        public Tokens? Token { get; set; }
        #nullable restore

    }
}
