/*
 * Simulated CCTV central that turns a panic into a timed recording burst across its child streams.
 * Setting recording on first records which child streams are not yet recording. If the base
 * accepts the change, it switches every child stream to recording, logs panic ON and starts a
 * background thread. Thirty seconds later that thread turns the central and only the recorded
 * streams back off and logs panic OFF, so streams that were already recording keep running.
 * Outputs reach the central through TurnOnPort and TurnOffPort, and an accepted alarmProgram
 * change is forwarded through SetProgramAlarm.
 */
using System;
using System.Linq;
using System.Threading;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CCTVCentral : SimulatorServer, IProgramAlarm, ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        public System.Collections.Generic.List<StateValueDouble> ListStateValueDouble { get; set; }

        public CCTVCentral()
        {

        }

        public CCTVCentral(string name, string ip, int port, string type) : base(name, ip, port, type)
        {
            ListStateValueDouble = new System.Collections.Generic.List<StateValueDouble>();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<State> PossibleStates
        {
            get
            {
                // Recording is listed ahead of the states inherited from the base.
                var list = new System.Collections.Generic.List<State>()
                {State.recording};
                list.AddRange(base.PossibleStates);
                return list;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                var list = new System.Collections.Generic.List<Logs.Enum.LogType>()
                {
                    Logs.Enum.LogType.panic
                };
                list.AddRange(base.PossibleLogTypes);
                return list;
            }
        }

        public override bool SetState(State state, int val)
        {
            bool changeTorecord = (state == State.recording);
            bool valBool = Tools.IntToBool(val);

            // The list must be taken before base.SetState runs, so that it shows the streams as
            // they were before the panic. It overwrites any earlier list.
            if (changeTorecord && valBool)
            {
                 this.listStreamNotRecording = GetStreamsNotRecording();
            }
            bool res = base.SetState(state, val);
            // Nothing else happens when the base rejects the change. Turning recording off by hand
            // also reuses the stored list, but without the automatic flag the central itself is
            // not commanded off and no log is written.
            if (res)
            {
                if (changeTorecord)
                {
                    SetChildrenPanic(valBool, this.listStreamNotRecording);
                    if (valBool)
                        AutomaticSetPanicOFF(this.listStreamNotRecording);
                }
                else if (state == State.alarmProgram)
                {
                    SetProgramAlarm(Id, valBool);
                }
            }
            return res;
        }

        /// <summary>
        /// According to request, put the camera in the state recording.
        /// </summary>
        /// <param name="valBool">When true, it put in recording mode, else out of recording mode.</param>
        private void SetChildrenPanic(bool valBool, System.Collections.Generic.List<Stream> listStremNotRecording)
        {
            RequestPanic(valBool, listStremNotRecording);
        }

        internal void TurnOnPort(long id)
        {
            DoCommandSim(id, State.on, true);
        }

        internal void TurnOffPort(long id)
        {
            DoCommandSim(id, State.on, false);
        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Only the panic order is offered; base orders are not added.
                return new System.Collections.Generic.List<Order> { new Order(OrderKind.Panic) };
            }
        }

        internal override void DoCommand(Order order)
        {
            // A panic order asks the simulator to put this central into recording; other order
            // kinds are ignored.
            if (order.Kind == OrderKind.Panic)
            {
                DoCommandSim(this.Id,State.recording, true);
            }
        }

        /// <summary>
        ///     Request camera to panic.
        ///     If val, It will set camera to record.
        ///     Else, It will set camera to stop record 
        /// </summary>
        private void RequestPanic(bool val, System.Collections.Generic.List<Stream> listStremNotRecording, bool isAutomatic = false)
        {
            System.Collections.Generic.List<Stream> allListStream = null;
            // On: targets every child stream of this central and logs panic ON. Off: targets only
            // the given list, and when isAutomatic is true it also commands the central's own
            // recording off and logs panic OFF.
            if (val == true)
            {
                allListStream = SingletonAppObjects.Instance.GetSystemElemsOfType<Stream>(Id);
                AddLogPanic(val);
            }
            else
            {
                allListStream = listStremNotRecording;
                if (isAutomatic == true)
                {
                    DoCommandSim(Id, State.recording, false);
                    AddLogPanic(val);
                }

            }
            // A null list, for example when turning off before any list was taken, skips the
            // stream command.
            if (allListStream != null)
            {
                DoCommandSim(allListStream, State.recording, val);
            }
        }

        private System.Collections.Generic.List<Stream> GetStreamsNotRecording()
        {
            // A stream counts as not recording whenever its recording value differs from the
            // integer for true, so any other value lands in the list, not just false.
            return (SingletonAppObjects.Instance.GetSystemElemsOfType<Stream>(Id).Where(x =>
                x.States[State.recording] != Tools.BoolToInt(true))).ToList();
        }

        private void AutomaticSetPanicOFF(System.Collections.Generic.List<Stream> listStremNotRecording)
        {
            AutomaticChangedState(false, listStremNotRecording);
        }

        private void AddLogPanic(bool val)
        {
            // The log text is the panic type description followed by " ON" or " OFF".
            string descriptionPanic = Log.GetTypeDescription(Logs.Enum.LogType.panic);
            if (val == true)
                descriptionPanic += " " + "ON";
            else
                descriptionPanic += " " + "OFF";

            Kernel.Instance.AddLog(new DeviceLog(Logs.Enum.LogType.panic, this, this.Name,
                descriptionPanic, DateTime.Now, true));
        }

        private void AutomaticChangedState(bool val, System.Collections.Generic.List<Stream> listStremNotRecording)
        {
            // The background thread lets the caller return at once and does not keep the process
            // alive. It always asks for the off state.
            new Thread(new ThreadStart(() =>
            {
                ReturnAfterSec(false, listStremNotRecording);
                return;
            })) { IsBackground = true }.Start();
        }

        private void ReturnAfterSec(bool val, System.Collections.Generic.List<Stream> listStremNotRecording)
        {
            // Blocks this worker thread for 30 seconds, then runs the automatic off path.
            Thread.Sleep(30000);
            RequestPanic(val, listStremNotRecording,true);
        }

        public void SetProgramAlarm(long Id, bool val)
        {
            DoCommandSim(Id, State.alarmProgram, val);
        }

        /// <summary>
        /// Shared between the on path and the later off path. It stays set after the timer fires.
        /// </summary>
        private System.Collections.Generic.List<Stream> listStreamNotRecording;
    }
}
