/*
 * Declares sync and Task-based file upload attempts that report success, with the write time
 * supplied by the caller.
 */
using System;
using System.Threading.Tasks;

namespace Calsavex.NIS.Common.Helpers
{
    public interface IFileUploader
    {
        bool TryUploadFile(String localPath, String remotePath, DateTime writeTime);

        Task<bool> TryUploadFileAsync(String localPath, String remotePath, DateTime writeTime);
    }
}
