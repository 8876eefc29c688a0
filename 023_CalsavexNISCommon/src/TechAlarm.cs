/*
 * Records Tech_alarm events on a device: after the DeviceLog setup it sets DevId again and
 * replaces DevName with the devName argument, discarding the ancestor path the base builds from
 * the object.
 */
using System;
using Logs.Enum;
using Calsavex.NIS.Common;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class TechAlarm : DeviceLog
    {
        public TechAlarm() { }

        public TechAlarm(LogType type, AppObject ob, string devName, string description, DateTime execusionDate)
            : base(type, ob, devName, description, execusionDate)
        {
            if(ob !=null)

            DevId = ob.Id;

            DevName = devName;
        }


        public override Log Copy
        {
            get
            {
                return Cloner.CloneObject<TechAlarm>(this);
            }
        }


        public static LogType[] PossibleLogTypesList =>
            new LogType[]
            {
                LogType.Tech_alarm,
            };
    }
}
