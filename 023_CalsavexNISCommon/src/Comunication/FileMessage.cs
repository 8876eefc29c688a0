namespace Calsavex.NIS.Common.Comunication
{
    /// <summary>
    /// File read result states.
    /// </summary>
    public enum FileTransferStatus
    {
        /// <summary>
        /// part is 0, so a default-initialised status means a partial read.
        /// </summary>
        part,
        complete,
        notExists,
        overFlow
    }

    public enum FileType
    {
        System = 0,
        Report = 1,
        Backup = 2,
    }


}
