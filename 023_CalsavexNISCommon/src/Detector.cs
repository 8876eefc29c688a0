/*
 * Describes a detector tied to a partition through its partition number, and adds its own states
 * and log types to those of the base element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс, отвечающий за описанию датчика и любого детектора вообще.
    /// Является дочерним k классу SystemElem.
    /// Является логическим потомком Partition.
    /// Имеет 2 поля:
    /// DetectorNb: номер детектора.
    /// PartitionNb: номер партиишн, к которму завязан детектор.
    /// </summary>
    [Serializable]
    public class Detector : SystemElem, ILogicalChild, IEditablePartition
    {
        public int DetectorNb { get; set; }
        public int PartitionNb { get; set; }

        public Detector(): base()
        {
        }
        public Detector(string name, long parentId, int detectorNb)
            : base(name, parentId)
        {
            DetectorNb = detectorNb;
            // A new detector starts in partition 1.
            PartitionNb = 1;
        }

        #region PropertiesOverride

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logTypes = new List<LogType>() { LogType._0x15, LogType._0x21, LogType._0x1A };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State>() { State.alarm, State.sabotage, State.bypass, State.violation, State.armed };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        #endregion

        #region ILogicalChild Members

        /// <summary>
        /// The logical parent Id is the partition number. The setter casts the long to int, so
        /// values outside the int range do not keep their value.
        /// </summary>
        public virtual long LogicalParentID
        {
            get
            {
                return PartitionNb;
            }
            set
            {
                PartitionNb = (int)value;
            }
        }

        public virtual Type TypeofParent
        {
            get { return typeof(Partition); }
        }

        #endregion

        #region IsTheSame
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Two detectors count as the same when their DetectorNb values match; the parent, name
            // and partition play no part.
            if (objectToCompare is Detector && (objectToCompare as Detector).DetectorNb == this.DetectorNb)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region CopyPropertiesFromAnother
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            // After the base copy, the partition number is also taken over, but only when the
            // other object is a Detector.
            if (anotherAppObject is Detector)
            {
                this.PartitionNb = (anotherAppObject as Detector).PartitionNb;
            }
        }
        #endregion
    }
}
