/*
 * Boolean analytic input that exposes its detection data together with the runtime Type of that
 * data.
 */
using System;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.VssCommon.VideoEvents;

namespace Quasaren.Common.Interfaces.InputOutput
{
    public interface IInput_Analytics : IInputBoolElement
    {
        int Id { get; }
        IDetectionData Data { get; }
        Type GetTypeOfData();
    }
}
