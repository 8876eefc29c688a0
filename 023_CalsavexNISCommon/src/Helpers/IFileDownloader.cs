/*
 * Declares sync and Task-based file download attempts that report success. writeTime is an out
 * parameter, so it is set when the call returns, before its Task ends.
 */
using System;
using System.Threading.Tasks;

namespace Calsavex.NIS.Common.Helpers
{
    public interface IFileDownloader
    {
        bool TryDownloadFile(String localPath, String remotePath, out DateTime writeTime);
        
        Task<bool> TryDownloadFileAsync(String localPath, String remotePath, out DateTime writeTime);
    }
}
