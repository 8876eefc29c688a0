/*
 * Simulated KaDe central that passes door lock commands and program alarms to the simulator
 * through DoCommandSim. Doors call ForceLock and ForceUnlock with their own Id. An alarmProgram
 * change is forwarded only after the base has accepted it.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeCentral : SimulatorServer, IPermission, IProgramAlarm, ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        public System.Collections.Generic.List<StateValueDouble> ListStateValueDouble { get; set; }

        public KaDeCentral()
        {

        }

        public KaDeCentral(string name, string ip, int port, string type) : base(name, ip, port, type)
        {
            ListStateValueDouble = new System.Collections.Generic.List<StateValueDouble>();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                // personelAdded is listed ahead of the inherited log types.
                var list = new System.Collections.Generic.List<Logs.Enum.LogType>()
                {Logs.Enum.LogType.personelAdded};
                list.AddRange(base.PossibleLogTypes);
                return list;
            }
        }

        public override bool SetState(State state, int val)
        {
            // The base result decides whether the alarm is forwarded. A rejected change returns
            // false and sends no alarm command.
            bool res = base.SetState(state, val);
            bool valBool = Tools.IntToBool(val);
            if (res && state == State.alarmProgram)
            {
                this.SetProgramAlarm(Id, valBool);
            }
            return res;
        }

        /// <summary>
        /// Unlock is expressed as locked = false on the door's Id. The method is virtual, so a
        /// subclass may override it.
        /// </summary>
        internal virtual void ForceUnlock(long idDoor)
        {
            DoCommandSim(idDoor, State.locked, false);
        }

        internal virtual void ForceLock(long idDoor)
        {
            DoCommandSim(idDoor, State.locked, true);
        }

        public void SetProgramAlarm(long Id, bool val)
        {
            DoCommandSim(Id, State.alarmProgram, val);
        }

        /// <summary>
        /// Always reports that no personnel was removed.
        /// </summary>
        public bool RemovePersonel()
        {
            return false;
        }
    }
}
