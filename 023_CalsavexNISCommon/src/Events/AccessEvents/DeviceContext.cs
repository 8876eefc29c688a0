/*
 * Records access opened at a device without a person, either by exit button or by door code. The
 * direct constructor always sets IsDenied to false. ToLog writes the device id from the path's
 * last element together with the button flag and door code.
 */
using Calsavex.NIS.Common.Essential.Logs.AccessLogs;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Linq;
using Translation;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common.Events.AccessEvents
{
    [Serializable]
    public class DeviceContext : AccessContext
    {
        public DeviceContext(ITorlaren torlaren, long deviceId, bool button, long doorCode)
            : base(torlaren, deviceId, false)
        {
            Button = button;
            DoorCode = doorCode;
        }



        public DeviceContext(ITorlaren torlaren, DeviceAccessLog log)
            : base(torlaren, log)
        {
            Button = log.Button;
            DoorCode = log.DoorCode;
        }

        public override AccessLog ToLog()
        {
            return new DeviceAccessLog(Path.Last().Id, Button, DoorCode);
        }

        public override string LongDescription
        {
            get
            {
                return Button
                    ? dictionary.Instance["Open by exit button"]
                    : dictionary.Instance["Open by door code"];
            }
        }
    }
}
