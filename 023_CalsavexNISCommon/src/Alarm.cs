/*
 * Records a device alarm through the DeviceLog constructor, adding a voice setting and a mute flag
 * that XML serialization skips and a confirmation flag that it keeps.
 */
using System;
using Logs.Enum;
using Calsavex.NIS.Common;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Alarm : DeviceLog
    {
        [System.Xml.Serialization.XmlIgnore()]
        public VoiceSetting AlarmVoice { get; set; }

        [System.Xml.Serialization.XmlIgnore()]
        public bool IsMuted { get; set; }

        public bool Confirmed { get; set; }
        
        public Alarm() { }

        public Alarm(LogType type, AppObject ob, string devName, string description, DateTime execusionDate, string priority=null)
            : base(type, ob, devName, description, execusionDate)
        {
            if(ob!=null)             
                DevId = ob.Id;                        

            // A null or empty priority leaves Priority as the base set it;
            // LogEngine.AddPriorityAndColor later fills in "5" if it is still empty.
            if (priority != null && priority != "")
                Priority = priority;
        }

        public override Log Copy
        {
            get
            {
                return Cloner.CloneObject<Alarm>(this);
            }
        }


        public static LogType[] PossibleLogTypesList =>
            new LogType[]
            {
                LogType.Intrusion,
            };
    }
}
