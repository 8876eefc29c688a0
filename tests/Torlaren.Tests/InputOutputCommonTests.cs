using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Quasaren.Common;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Enums.InputOutput;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Structs;
using Quasaren.InputOutputCommon.Counters;
using Quasaren.InputOutputCommon.Stream;
using Xunit;

namespace Torlaren.Tests
{
    public class InputOutputCommonTests : IDisposable
    {
        /// <summary>
        /// Stands in for the parts of the application the scenario inputs ask (its camera list and
        /// the current scenario); members not given answer their default.
        /// </summary>
        private class Fake<T> : RealProxy
        {
            private readonly Dictionary<string, Func<object[], object>> answers;

            private Fake(Dictionary<string, Func<object[], object>> answers) : base(typeof(T))
            {
                this.answers = answers;
            }

            public static T Create(Dictionary<string, Func<object[], object>> answers)
            {
                return (T)new Fake<T>(answers).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                Func<object[], object> answer;
                object result = answers.TryGetValue(call.MethodName, out answer) ? answer(call.Args)
                    : (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private readonly List<string> log = new List<string>();

        public InputOutputCommonTests()
        {
            Root.LogSystemObject.EntryAdded += OnEntry;
            Root.PosssEngine = Fake<IPosEngine>.Create(new Dictionary<string, Func<object[], object>> { { "GetScenario", a => 1 } });
        }

        private void OnEntry(CurrentLog entry)
        {
            if (entry.LogType == LogType.System_Automat_Counter || entry.LogType == LogType.System_Automat_StreamSupervisor_Tech)
                log.Add(entry.Note);
        }

        public void Dispose()
        {
            Root.LogSystemObject.EntryAdded -= OnEntry;
            Root.PosssEngine = null;
            Root.BaseQuasarenRoot = null;
        }

        [Fact]
        public void CounterCountsFiresItsScenarioAndResets()
        {
            var counter = new ActionCounter { Name = "Visitors", MaxCountValue = 3 };
            counter.Condition.List.Add(new ActionCounterCondition(1) { ConditionValue = 2 });

            counter.ExecuteSelectedAction(ActionCounterOutputOperationType.Increment);
            Assert.Equal(InputOutputState.Open, counter.IsOn);
            counter.ExecuteSelectedAction(ActionCounterOutputOperationType.Increment);
            Assert.Equal(InputOutputState.Closed, counter.IsOn);
            Assert.Equal(InputOutputState.Open, counter.IsOn);

            counter.ExecuteSelectedAction(ActionCounterOutputOperationType.Increment);
            counter.ExecuteSelectedAction(ActionCounterOutputOperationType.Increment);
            Assert.Equal(0, counter.CounterValue);
            counter.ExecuteSelectedAction(ActionCounterOutputOperationType.SetValue, 2);
            counter.ExecuteSelectedAction(ActionCounterOutputOperationType.Reset);
            Assert.Equal(0, counter.CounterValue);
            Assert.Equal(new[] { "Visitors: 1", "Visitors: 2", "Visitors: 3", "Visitors: 0", "Visitors: 2", "Visitors: 0" }, log);
        }

        [Fact]
        public void SupervisorReportsLostAndRecoveredStreams()
        {
            var state = ECameraState.StreamConnected;
            ICamera camera = Fake<ICamera>.Create(new Dictionary<string, Func<object[], object>> { { "get_State", a => state } });
            IDevicesContainer devices = Fake<IDevicesContainer>.Create(new Dictionary<string, Func<object[], object>> { { "GetCameraById", a => (int)a[0] == 7 ? camera : null } });
            Root.BaseQuasarenRoot = new QuasarenRootBase { Devices = devices };
            var supervisor = new StreamSupervisor { Name = "Gate", CameraIdList = new List<int> { 7, 8 } };
            supervisor.Condition.List.Add(new StreamSupervisorCondition(1) { ConditionValue = StreamSupervisorOperationType.Lost });

            Assert.Equal(InputOutputState.Open, supervisor.IsOn);
            state = ECameraState.StreamLost;
            Assert.Equal(InputOutputState.Closed, supervisor.IsOn);
            Assert.Equal(InputOutputState.Open, supervisor.IsOn);
            state = ECameraState.StreamConnected;
            Assert.Equal(InputOutputState.Open, supervisor.IsOn);

            Assert.Equal(new[] { "Gate" + OperationTypeTranslator.GetString_StreamSupervisorOperationType(StreamSupervisorOperationType.AllRecover),
                "Gate" + OperationTypeTranslator.GetString_StreamSupervisorOperationType(StreamSupervisorOperationType.Lost),
                "Gate" + OperationTypeTranslator.GetString_StreamSupervisorOperationType(StreamSupervisorOperationType.AllRecover) }, log);
        }
    }
}
