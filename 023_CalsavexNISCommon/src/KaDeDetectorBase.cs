using System;
using System.Collections.Generic;
using Logs.Enum;
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Zone KADE
    /// </summary>
    [Serializable]
    public class KaDeDetectorBase : Detector, ILogicalChild
    {
        /// <summary>
        /// Zonas is armed
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsArmed { get; set; }

        /// <summary>
        /// Kontroler id
        /// </summary>
        public long ContId { get; set; }
        /// <summary>
        /// Alarm mode
        /// </summary>
        public ScheduleSwitchMode Mode { get; set; }

        /// <summary>
        /// Schedule id
        /// </summary>
        public long ScheduleID { get; set; }

        /// <summary>
        /// KaDe parameter - Weekday schedule id
        /// </summary>
        public long WeekScheduleDBId { get; set; }

        /// <summary>
        /// Zond kade base
        /// </summary>
        public KaDeDetectorBase()
        {
        }

        /// <summary>
        /// KaDe zona
        /// </summary>
        /// <param name="name"> </param>
        /// <param name="parentID"> </param>
        /// <param name="contId"> Id KaKe kontrolera</param>
        /// <param name="detectorNb"> </param>
        /// <param name="weekdDbSch">Weekday schedule id</param>
        public KaDeDetectorBase(string name, long parentID, long contId, int detectorNb, long weekdDbSch)
            : base(name, parentID, detectorNb)
        {
            ContId = contId;
            // A new zone always starts always armed, whatever schedule id is passed in.
            Mode = ScheduleSwitchMode.AlwaysArmed;
            WeekScheduleDBId = weekdDbSch;
        }
        /// <summary>
        /// Posible states
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The zone adds the open state ahead of the inherited ones; sabotage and bypass
                // are then removed, so this zone never reports them even if the base lists them.
                var list = new List<State> { State.open };
                list.AddRange(base.PossibleStates);
                // List.Remove only drops the first match and returns false when the state is
                // absent, so a missing entry is not an error.
                list.Remove(State.sabotage);
                list.Remove(State.bypass);
                return list;
            }
        }

        /// <summary>
        /// Posiable log types
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Zone break is added first, and sabotage and bypass log types are removed
                // afterwards, matching the states this zone leaves out.
                var list = new List<LogType> { LogType.zoneBreak };
                list.AddRange(base.PossibleLogTypes);
                list.Remove(LogType.sabotage);
                list.Remove(LogType.bypassZone);
                return list;
            }

        }
        #region ILogicalChild

        /// <summary>
        /// Host id
        /// </summary>
        public long LogicalParentID
        {
            // The logical parent is the controller, so this reads and writes ContId rather than
            // the parent id passed to the base constructor.
            get { return ContId; }
            set { ContId = value; }
        }

        /// <summary>
        /// Host type
        /// </summary>
        public Type TypeofParent
        {
            get { return typeof(KaDeControlerBase); }
        }
        #endregion

        /// <summary>
        /// Changes only the mode; IsArmed is left as it is.
        /// </summary>
        private void ChangeArmingState(ScheduleSwitchMode armingState)
        {
            Mode = armingState;
        }
    }
}
