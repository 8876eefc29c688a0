/*
 * Multi-input that groups two recorder inputs: one for a missing directory and one for a directory
 * size change.
 */
using Quasaren.Common.Base.Accounts;

namespace Quasaren.Common.Interfaces.InputOutput
{
    public interface IInput_RecorderMulti : IInputBaseElementMulti
    {
        Interfaces.InputOutput.Recorder.IInput_DirectoryNotExist DirectoryNotExist { get; }
        Interfaces.InputOutput.Recorder.IInput_DirectoryChangeSize DirectoryChangeSize { get; }
    }
}
