namespace Quasaren.FileSystem.Recorder
{
    /// <summary>
    /// The command a recorder Message carries. No command is sent yet, so it has no members.
    /// </summary>
    public enum Command
    {
    }

    /// <summary>
    /// The command a ReaderObject carries. No command is sent yet, so it has no members.
    /// </summary>
    public enum CommandReader
    {
    }
}
