/*
 * Reply shape for a login, holding the username and its token.
 */
namespace PelvoFen.Api.Responses
{
    public class LoginResponse
    {
        public string username { get; set; }
        public string token { get; set; }

    }
}
