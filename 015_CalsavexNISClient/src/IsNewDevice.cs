/*
 * Three values whose declared order makes New 0, Existed 1 and THIS 2.
 */
namespace Calsavex.NIS.Client
{
    public enum IsNewDevice
    {
        New,
        Existed,
        THIS
    }
}
