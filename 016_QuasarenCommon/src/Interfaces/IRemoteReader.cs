using Quasaren.Common.Interfaces.NBuffer;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Base.Recorder;
using Quasaren.Common.Base.Time;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Reader oferuje udostêpnienie dysku lub tylko odtwarzanie przez sieæ, trzeba zdefiniowac co,
    /// DownloadMode - przelacza na odtwarzanie bezokienkowe
    /// </summary>
    public interface IRemoteReader
    {
        /// <summary>
        /// Set it to true to read without a window, for downloading instead of watching.
        /// </summary>
        bool DownloadMode { get; set; }
    }
}
