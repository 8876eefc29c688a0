/*
 * Recorder inputs for a missing directory and for a directory size change, carrying the path or
 * the new size as a long.
 */
using System;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.VssCommon.VideoEvents;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Interfaces.InputOutput.Engine;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Interfaces.InputOutput.Recorder
{
    public interface IInput_DirectoryNotExist : IInputBoolElement
    {
        string Path { get; }
        /// <summary>
        /// IsOn and LastOnStamp repeat the IInputBoolElement members with the same types, so one
        /// implementation satisfies both.
        /// </summary>
        InputOutputState IsOn { get; }
        DateTime LastOnStamp { get; }
    }

    public interface IInput_DirectoryChangeSize : IInputBoolElement
    {
        long NewSize { get; }
        InputOutputState IsOn { get; }
        DateTime LastOnStamp { get; }
    }
}
