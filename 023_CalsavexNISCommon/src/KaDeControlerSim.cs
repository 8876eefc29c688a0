/*
 * Simulated KaDe controller that adds key, start-state and personnel log types. Once the base
 * accepts an alarmProgram change, it hands that change to SimulatorAlarmHelper together with its
 * own ParentId.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeControlerSim : SystemElem, IProgramAlarm, ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        public System.Collections.Generic.List<StateValueDouble> ListStateValueDouble { get; set; }

        public KaDeControlerSim()
        {
            
        }

        public KaDeControlerSim(string name, long parentId) : base(name, parentId)
        {
            ListStateValueDouble = new System.Collections.Generic.List<StateValueDouble>();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                var list = new System.Collections.Generic.List<Logs.Enum.LogType>()
                {Logs.Enum.LogType.key_Pressed,Logs.Enum.LogType.stateAtStart, Logs.Enum.LogType.personelAdded};
                list.AddRange(base.PossibleLogTypes);
                return list;
            }
        }

        public override bool SetState(State state, int val)
        {
            // The value is converted before base.SetState runs, but the alarm is forwarded only
            // when the base returns true.
            bool valBool = Tools.IntToBool(val);
            bool res = base.SetState(state, val);
            if (res && state == State.alarmProgram)
            {
                this.SetProgramAlarm(Id, valBool);
            }
            return res;
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Equality is by exact runtime type and Id.
            return objectToCompare.GetType() == this.GetType() && objectToCompare.Id == this.Id;
        }

        public void SetProgramAlarm(long Id, bool val)
        {
            // The Id parameter hides the property. SetState passes this.Id, and the helper also
            // receives this.ParentId.
            SimulatorAlarmHelper.SetProgramAlarmInChildren(Id,this.ParentId, val);
        }
    }
}
