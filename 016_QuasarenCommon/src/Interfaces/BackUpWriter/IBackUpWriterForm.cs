/*
 * Declares a form contract that holds a readable and replaceable IRecorder reference.
 */
namespace Quasaren.Common.Interfaces.BackUpWriter
{
    public interface IBackUpWriterForm
    {
        IRecorder Record { get; set; }
    }
}
