/*
 * Internal enum with two inactivity effects: Logout or Lock.
 */
namespace Client.Core.Essential
{
    internal enum InactivityEffect
    {
        Logout,
        Lock
    }
}
