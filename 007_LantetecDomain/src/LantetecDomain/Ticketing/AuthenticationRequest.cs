/*
 * Holds a user name and password pair; the constructor sets both, and their public setters leave
 * them writable afterwards.
 */
namespace Lantetec.Domain.Ticketing
{
    // the body TickethubWebservice posts to authentication/login
    class AuthenticationRequest
    {
        public AuthenticationRequest(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
