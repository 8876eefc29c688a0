/*
 * Condition list specialised for stream supervisor operation types, as held by each supervisor.
 */
using System;
using Quasaren.InputOutputCommon.General;
using Quasaren.Common.Enums.InputOutput;

namespace Quasaren.InputOutputCommon.Stream
{
    [Serializable]
    public class StreamSupervisorConditions : Conditions<StreamSupervisorCondition, StreamSupervisorOperationType>
    {
    }
}
