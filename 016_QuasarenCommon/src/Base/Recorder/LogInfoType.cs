/*
 * One-byte kinds of recorder log record; Unknown is 0, the default.
 */
namespace Quasaren.Common.Base.Recorder
{
    public enum LogInfoType : byte
    {
        Unknown = 0,
        MinEnd = 1,
        MinPart = 2
    }
}
