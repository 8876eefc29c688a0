/*
 * Declares an internal class with no members.
 */
namespace Quasaren.Net.RtspServer.MsRtsp
{
    class ASF_StreamPropObject
    {
    }
}
