/*
 * Records Authorization events on a device: after the DeviceLog setup it overwrites DevName with
 * the devName argument, dropping the ancestor path the base builds when a device object is given.
 */
using System;
using Logs.Enum;
using Calsavex.NIS.Common;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class OnOff : DeviceLog
    {   
        public OnOff() { }
             
        public OnOff(LogType type, AppObject ob, string devName, string description, DateTime execusionDate)
            : base(type, ob, devName, description, execusionDate)
        {
            if(ob != null)
            DevId = ob.Id;

            DevName = devName;
        }


        public override Log Copy
        {
            get
            {
                return Cloner.CloneObject<OnOff>(this);
            }
        }


        public static LogType[] PossibleLogTypesList =>
            new LogType[]
            {
                LogType.Authorization,
            };
    }
}
