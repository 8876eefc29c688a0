/*
 * Device kind. UNKNOWN 0 is the default, and MPDUSOCKET is 1.
 */
namespace Calsavex.NIS.Common
{
    public enum TypeDevice
    {
        UNKNOWN = 0,
        MPDUSOCKET = 1 //SOCKET UTCP/IP
    }

}
