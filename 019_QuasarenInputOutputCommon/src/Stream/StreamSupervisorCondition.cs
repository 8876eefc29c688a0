/*
 * Scenario condition compared against a stream supervisor operation type; the ScenId constructor
 * sets the scenario and clears the stamp.
 */
using System;
using Quasaren.InputOutputCommon.General;
using Quasaren.Common.Enums.InputOutput;

namespace Quasaren.InputOutputCommon.Stream
{
    [Serializable]
    public class StreamSupervisorCondition : Condition<StreamSupervisorOperationType>
    {
        public StreamSupervisorCondition() { }
        public StreamSupervisorCondition(int ScenId) : base(ScenId) { }
    }
}
