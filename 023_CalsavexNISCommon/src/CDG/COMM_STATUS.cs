/*
 * Buffer status of a communication channel: empty 0, busy 1, full 2.
 */
namespace Calsavex.NIS.Common.CDG
{
    public enum COMM_STATUS
    {
        COMM_EMPTY = 0
        , COMM_BUSY = 1
        , COMM_FULL = 2
    }
}
