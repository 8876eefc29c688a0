/*
 * Session status, from empty (0), through waiting for an answer and having an answer, to timeout
 * (3).
 */
namespace Calsavex.NIS.Common.CDG
{
    public enum SESSION_STATUS
    {
        SESSION_EMPTY = 0
        , SESSION_WAITING_ANSWER = 1
        , SESSION_ANSWER = 2
        , SESSION_TIMEOUT = 3
    }
}
