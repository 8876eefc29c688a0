/*
 * Simulated KaDe door with card readers that reports access events as short pulses. When
 * accessGranted, openByExitButton or accessDenied is set true in the simulator, a background
 * thread resets it to false two seconds later. Lock and unlock orders go to the parent
 * KaDeCentral, and program alarms go through SimulatorAlarmHelper. ContId serves as a logical
 * parent separate from ParentId for the ILogicalChild contract, whose parent type is
 * KaDeControlerSim.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeDoorSim : Door, ILogicalChild, IProgramAlarm, ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }

        #region property
        /// <summary>
        /// it is only for SimulCenter and for Import , this serialized Id is the real database parent Id
		/// for no impact in any case where this feature won't be tested ( otherwise can generate db migration).
        /// </summary>
        public long ContId { get; set; }

        public System.Collections.Generic.List<StateValueDouble> ListStateValueDouble { get; set; }
        #endregion

        public KaDeDoorSim()
        {

        }

        /// <summary>
        /// Leaves ContId at 0, so LogicalParentID is 0 for doors built this way.
        /// </summary>
        public KaDeDoorSim(string name, long parentId, int doorNb) : base(name, parentId, doorNb)
        {
            ListStateValueDouble = new System.Collections.Generic.List<StateValueDouble>();
        }

        /// <summary>
        /// contId is the logical parent returned by LogicalParentID; parentId still goes to the
        /// base as the physical parent.
        /// </summary>
        public KaDeDoorSim(string name, long contId, long parentId, int doorNb) : base(name, parentId, doorNb)
        {
            this.ContId = contId;
            ListStateValueDouble = new System.Collections.Generic.List<StateValueDouble>();
        }

        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<State> PossibleStates
        {
            get
            {
                // Access states are listed ahead of the inherited ones.
                var list = new System.Collections.Generic.List<State>()
                {State.accessGranted, State.accessDenied};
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
                    Logs.Enum.LogType.accessGranted,
                    Logs.Enum.LogType.cardIdentified, Logs.Enum.LogType.cardNotRecognized,
                    Logs.Enum.LogType.pin_FalseCharacters,
                    Logs.Enum.LogType.pin_InvalidCodeFromUnknown,
                    Logs.Enum.LogType.pin_InvalidCodeFromValid,
                    Logs.Enum.LogType.pin_ValidCodeFromUnknown,
                    Logs.Enum.LogType.accessDenied,
                    Logs.Enum.LogType.key_Pressed,
                    Logs.Enum.LogType.prepareAccess,
                    Logs.Enum.LogType.openByExitButton
                };
                list.AddRange(base.PossibleLogTypes);
                return list;
            }
        }

        /// <summary>
        /// Both card-reader flags are fixed to true for this door type.
        /// </summary>
        public override bool HasCardReadersWithCardInformation
        {
            get { return true; }
        }

        public override bool HasCardReaders
        {
            get { return true; }
        }

        public override bool SetState(State state, int val)
        {
            // As in the controller, the alarm is forwarded only when the base accepts the change.
            bool res = base.SetState(state, val);
            bool valBool = Tools.IntToBool(val);
            if (res && state == State.alarmProgram)
            {
                this.SetProgramAlarm(Id, valBool);
            }
            return res;
        }

        public override bool SetStateInSim(State state, int val)
        {
            bool ret = base.SetStateInSim(state, val);

            // Only an accepted change that sets one of the three pulse states to true starts the
            // timer; false values and other states pass through unchanged. Example: setting
            // accessGranted to 1 starts a 2-second thread, while setting it to 0 does nothing
            // extra.
            if (ret)
            {
                switch (state)
                {
                    case State.accessGranted:
                    case State.openByExitButton:
                    case State.accessDenied:
                        if (Tools.IntToBool(val) == true)
                            AutomaticChangedState(state);
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// for cases of accessGranted, openByExitButton and accessDenied values return to false
        /// after 2 sec. 
        /// </summary>
        private void AutomaticChangedState(State state)
        {
            // Each true pulse starts its own background thread, so two pulses within 2 seconds
            // each schedule a reset.
            new System.Threading.Thread(new System.Threading.ThreadStart(() => 
            {
                ReturnAfterSec(state);
                return;
            }))
            { IsBackground = true }.Start();
        }

        private void ReturnAfterSec(State state)
        {
            System.Threading.Thread.Sleep(2000);
            // Calls the base method directly, so the reset does not pass through this override's
            // switch again.
            base.SetStateInSim(state, Tools.BoolToInt(false));
        }

        internal override void DoCommand(Order order)
        {
            // The as cast yields null when the parent is missing or not a KaDeCentral, and the
            // order is then ignored. Orders other than unlock and lockdoor are ignored too.
            AppObject controler =
                SingletonAppObjects.Instance.GetAppObjectById(this.ParentId) as KaDeCentral;

            if (controler != null)
            {
                switch (order.Kind)
                {
                    case OrderKind.unlock:
                        ((KaDeCentral)controler).ForceUnlock(this.Id);
                        break;
                    case OrderKind.lockdoor:
                        ((KaDeCentral)controler).ForceLock(this.Id);
                        break;
                }
            }

        }

        public long LogicalParentID
        {
            // Reads and writes ContId directly.
            get { return ContId; }
            set { ContId = value; }
        }

        public Type TypeofParent
        {
            get { return typeof(KaDeControlerSim); }
        }

        public void SetProgramAlarm(long Id, bool val)
        {
            // Passes the physical ParentId, not ContId, to the helper.
            SimulatorAlarmHelper.SetProgramAlarmInChildren(Id, this.ParentId, val);
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            return objectToCompare.GetType() == this.GetType() && objectToCompare.Id == this.Id;
        }
    }
}
