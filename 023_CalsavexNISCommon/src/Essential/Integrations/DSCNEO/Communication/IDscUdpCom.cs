/*
 * Declares the UDP side: takes raw frame bytes, checks an identifier and reports activity.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public interface IDscUdpCom
    {
        void GetReadedFrame(byte[] data);
        bool checkIIN(string iin);
        bool DscNeoIsActive();
    }
}
