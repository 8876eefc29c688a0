/*
 * Exposes one read-only RecordInfo value from the Net namespace.
 */
using Quasaren.Common.Net;

namespace Quasaren.Common.Interfaces
{
    public interface IRemoteRecorder
    {
        RecordInfo RemoteRecordInfo { get; }
    }
}
