/*
 * Holds login, password and an optional security string for AuthenticationConnection. Unset values
 * default to empty strings, and the three-argument constructor chains to the two-argument one.
 */
namespace NorroTor.Messages
{
    public class LoginData
    {
        public string Login { get; } = "";

        public string Password { get; } = "";

        public string Security { get; } = "";

        public LoginData()
        {
        }

        public LoginData(string login, string password)
        {
            Login = login;
            Password = password;
        }

        public LoginData(string login, string password, string security) : this(login, password)
        {
            Security = security;
        }
    }
}
