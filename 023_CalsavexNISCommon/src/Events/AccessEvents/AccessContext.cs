/*
 * Base for the kinds of access a device can record. It holds the path of objects ending at the
 * device and whether access was denied, and leaves person, card, operator, button and door-code
 * data for subclasses to fill. Subclasses supply LongDescription and ToLog, which turns the
 * context back into an AccessLog.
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
    public abstract class AccessContext
    {
        /// <summary>
        /// The device-id and log constructors look the device up in torlaren's AppObjects and start
        /// a one-element path. The path constructor keeps the caller's list as given.
        /// </summary>
        public AccessContext(ITorlaren torlaren, long deviceId, bool isDenied)
        {
            var device = torlaren.AppObjects.Get(deviceId);
            Path = new List<AppObject> { device };
            IsDenied = isDenied;
        }

        public AccessContext(ITorlaren torlaren, List<AppObject> path, bool isDenied)
        {
            Path = path;
            IsDenied = isDenied;
        }

        public AccessContext(ITorlaren torlaren, AccessLog log)
        {
            var device = torlaren.AppObjects.Get(log.DeviceId);
            Path = new List<AppObject> { device };
            IsDenied = log.IsDenied;
        }

        public List<AppObject> Path { get; private set; }

        public bool IsDenied { get; private set; }

        public bool IsGranted { get { return !IsDenied; } }

        public virtual ICompositePerson CompositePerson { get; protected set; }

        public virtual ICompositeCard CompositeCard { get; protected set; }

        public virtual ICard Card { get; protected set; }

        public virtual long CardNumber { get; protected set; }

        public virtual long CardPin { get; protected set; }

        public virtual DorsaTor.Essential.User Operator { get; protected set; }

        public virtual bool Button { get; protected set; }

        public virtual long DoorCode { get; protected set; }

        public virtual string Name
        {
            get
            {
                // A null last element gives an empty name; an empty path makes Last throw before
                // this check is reached.
                if (Path.Last() != null)
                {
                    return Path.Last().Name;
                }
                return "";
            }
        }
        public virtual string ShortDescription
        {
            // The text comes from the Translation dictionary, looked up by one of the two fixed
            // keys.
            get { return IsDenied ? dictionary.Instance["Access denied"] : dictionary.Instance["Access granted"]; }
        }

        public abstract string LongDescription { get; }

        public abstract AccessLog ToLog();
    }
}
