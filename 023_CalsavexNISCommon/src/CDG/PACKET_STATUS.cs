/*
 * Packet parse status: OK 0, collecting 1, error 2.
 */
namespace Calsavex.NIS.Common.CDG
{
    public enum PACKET_STATUS
    {
        PS_OK = 0
        , PS_COLLECTING = 1
        , PS_ERROR = 2
    }
}
