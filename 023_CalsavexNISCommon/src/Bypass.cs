/*
 * Records bypass events on a device: it runs the DeviceLog setup and then replaces the generated
 * device name with the caller's plain devName.
 */
using System;
using Logs.Enum;
using Calsavex.NIS.Common;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Bypass : DeviceLog
    {               
        public Bypass() { }

        public Bypass(LogType type, AppObject ob, string devName, string description, DateTime execusionDate)
            : base(type, ob, devName, description, execusionDate)
        {
            if(ob != null)
            DevId = ob.Id;

            // This discards the ancestor path DeviceLog built, e.g. "Site-Panel-Zone" becomes
            // whatever devName holds, even null.
            DevName = devName;
        }


        public override Log Copy
        {
            get
            {
                return Cloner.CloneObject<Bypass>(this);
            }
        }

        public static LogType[] PossibleLogTypesList =>
            new LogType[]
            {
                LogType.Bypass,
            };

    }
}
