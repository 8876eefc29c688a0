/*
 * Authentication modes; the error value is negative, and no authentication is zero.
 */
namespace NorroTor.Enums
{
    public enum AuthenticationType
    {
        AuthenticationError = -1,
        NoAuthentication = 0,
        LoginAndPassword = 1,
        LoginAndPasswordSecurity = 2,

    }
}
