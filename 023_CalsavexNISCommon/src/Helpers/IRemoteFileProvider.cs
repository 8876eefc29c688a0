namespace Calsavex.NIS.Common.Helpers
{
    /// <summary>
    /// Moves files between the station and the server's file store, both ways.
    /// </summary>
    public interface IRemoteFileProvider : IFileDownloader, IFileUploader
    {
    }
}
