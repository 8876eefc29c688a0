/*
 * Represents a detector attached to a DSC panel, identified by its number, and adds the preventive
 * alarm pair to the log types it can produce.
 */
using System;
using Logs.Enum;
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Detector for dsc panel
    /// </summary>
    [Serializable]
    public class DSCDetector : Detector
    {

        #region "constructors"

        public DSCDetector()
            : base()
        {
        }

        public DSCDetector(string name, long parentId, int detectorNb)
            : base(name, parentId, detectorNb)
        {
        }


        #endregion

        public override string DisplayName
        {
            get
            {
                // A detector named "Hall" with number 12 is shown as "Hall | 12".
                return Name + " | " + DetectorNb.ToString();
            }
        }


        /// <summary>
        /// specifies the log kind of the intrusion panel dsc
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override System.Collections.Generic.IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                System.Collections.Generic.List<LogType> pLogType = new System.Collections.Generic.List<LogType>();
                // The preventive types come first, followed by the base list unchanged, so a type
                // already in the base list would appear twice.
                pLogType.Add(LogType.ALARM_PREVENTIVE);
                pLogType.Add(LogType.ALARM_PREVENTIVE_END);
                pLogType.AddRange(base.PossibleLogTypes);
                return pLogType;
            }
        }


    }
}
