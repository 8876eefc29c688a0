using System;
using System.Xml.Serialization;
using Calteto.Messages;

namespace Calteto.CaltetoDB
{
    /// <summary>
    /// Represents door.
    /// </summary>
    [System.Serializable]
    [XmlInclude(typeof(CaltetoDBDoor))]
    [XmlInclude(typeof(CaltetoDBHotelRoom))]
    [XmlInclude(typeof(CaltetoDBHotelSuite))]
    public class CaltetoDBDoorBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CaltetoDBDoorBase()
        {
        }

        /// <summary>
        /// External identifier of the door. 
        /// </summary>
        public string ExtDoorID { get; set; }

        /// <summary>
        /// Name of the door. 
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description of the door. 
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Reserved parameter for use by the user. 
        /// </summary>
        public string GPF1 { get; set; }

        /// <summary>
        /// Reserved parameter for use by the user. 
        /// </summary>
        public string GPF2 { get; set; }

        /// <summary>
        /// For doors with outer and inner door knobs/handles this is the default door opening time when the outer knob/handle is used. This value is also used if accessibility is off, or for doors with no accessibility. This is in seconds with format SS. 
        /// </summary>
        public int OpenTime { get; set; }

        /// <summary>
        /// For doors with outer and inner door knobs/handles this is the default door opening time when the outer knob/handle is used and accessibility (ADA) is on. This is in seconds with format SS. 
        /// </summary>
        public int OpenTimeADA { get; set; }

        /// <summary>
        /// Indicates that door openings at this door will be included in the audit trail.
        /// </summary>
        public int AuditOnKeys { get; set; }

        /// <summary>
        /// Indicates that the door requires update (set by CALTETO Servers). 
        /// </summary>
        public int UpdateRequired { get; set; }

        /// <summary>
        /// Battery status of the door. 
        /// </summary>
        public int BatteryStatus { get; set; }
    }
}
