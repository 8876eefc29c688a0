namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// A session that exports recordings; it does not count against a server's connection limit.
    /// </summary>
    public interface IVideoExportSession : IVideoSession
    {
    }
}
