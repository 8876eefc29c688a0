/*
 * Person access at a device that also carries a button flag. PersonContext resolves the person,
 * card, number and PIN; this class adds only Button and uses it to choose the long description.
 * ToLog rebuilds a DevicePersonAccessLog from the id of the path's last device.
 */
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.Essential.Logs.AccessLogs;
using Calsavex.NIS.Common.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using Translation;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common.Events.AccessEvents
{
    [Serializable]
    public class DevicePersonContext : PersonContext
    {
        public DevicePersonContext(ITorlaren torlaren, long deviceId, bool isDenied, long personId, long cardId, long cardNumber, long cardPin, bool button)
            : base(torlaren, deviceId, isDenied, personId, cardId, cardNumber, cardPin)
        {
            Button = button;
        }

        /// <summary>
        /// This variant keeps the caller's list, so the device is whatever element comes last.
        /// </summary>
        public DevicePersonContext(ITorlaren torlaren, List<AppObject> path, bool isDenied, long personId, long cardId, long cardNumber, long cardPin, bool button)
           : base(torlaren, path, isDenied, personId, cardId, cardNumber, cardPin)
        {
            Button = button;
        }

        public DevicePersonContext(ITorlaren torlaren, DevicePersonAccessLog log)
            : base(torlaren, log)
        {
            Button = log.Button;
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

        public override AccessLog ToLog()
        {
            // A missing person or card is written as id 0 rather than failing, so a context built
            // for an unknown card holder still turns back into a log.
            return new DevicePersonAccessLog(Path.Last().Id, IsDenied, CompositePerson != null ? CompositePerson.Id : 0,
                CompositeCard != null ? CompositeCard.Id : 0, CardNumber, CardPin, Button);
        }
    }
}
