/*
 * Records damage events and adds only its own Copy and possible type list to DeviceLog, so, unlike
 * Bypass or OnOff, its DevName keeps the ancestor path the base builds.
 */
using System;
using Logs.Enum;
using Calsavex.NIS.Common;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Damage : DeviceLog
    {
        public Damage() { }

        public Damage(LogType type, AppObject ob, string devName, string description, DateTime execusionDate)
            : base(type, ob, devName, description, execusionDate)
        {

        }        

        public override Log Copy
        {
            get
            {
                return Cloner.CloneObject<Damage>(this);
            }
        }

        public static LogType[] PossibleLogTypesList =>
            new LogType[]
            {
                LogType.Damaged,
            };
    }
}
