/*
 * A locker is a CaltetoDoor backed by a CaltetoDBLocker record rather than by the door's DBDoor.
 * Battery status, audit setting and opening mode are read from and written to Locker, and lockers
 * are matched by the record's ExtDoorID. A locker built by name passes the connected and offline
 * states with true to Kernel.SetState. While offline is active, the inherited order list is empty.
 * Parents are limited to the element named by ParentId.
 */
using Logs.Enum;
using Calteto.CaltetoDB;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class CaltetoLocker : CaltetoDoor
    {
        #region fields

        /// <summary>
        /// Backing record for Locker. Lockers built from a CaltetoDBLocker never get the base Door
        /// set, so the members overridden here read Locker instead.
        /// </summary>
        private CaltetoDBLocker locker;

        #endregion

        #region constructors
        public CaltetoLocker()
        {

        }

        public CaltetoLocker(string name, long parentId, ClientSide.ClientType rootOwner)
            : base(name, parentId, rootOwner)
        {
            Owner = rootOwner;

            // The locker is registered as connected and offline as soon as it is built, before any
            // record is attached.
            Kernel.Instance.SetState(this, State.connected, true);
            Kernel.Instance.SetState(this, State.offline, true);
        }

        /// <summary>
        /// locker must be non-null, since its Name is read before chaining.
        /// </summary>
        public CaltetoLocker(CaltetoDBLocker locker, long parentId, ClientSide.ClientType rootOwner)
            : this(locker.Name, parentId, rootOwner)
        {
            Locker = locker;
        }
        #endregion

        #region properties
        public CaltetoDBLocker Locker
        {
            get
            {
                return locker;
            }
            set
            {

                // The value must not be null, because Name is read from it right after SetProperty
                // stores it.
                SetProperty(ref locker, value, "Locker");
                Name = locker.Name;
            }
        }


        /// <summary>
        /// The value comes from Locker rather than DBDoor. A value of -1 shows the translated
        /// "Unknown", and 55 shows as "55%".
        /// </summary>
        [XmlIgnore]
        public override string BatteryStatus => (Locker.BatteryStatus == -1) ? Translation.dictionary.Instance["Unknown"] : Locker.BatteryStatus + "%";

        [XmlIgnore]
        public override int AuditOnKeys
        {
            get
            {
                return Locker.AuditOnKeys;
            }
            set
            {
                Locker.AuditOnKeys = value;
            }
        }

        [XmlIgnore]
        public override int OpeningMode
        {
            get
            {
                return Locker.OpeningMode;
            }
            set
            {
                Locker.OpeningMode = value;
            }
        }

        /// <summary>
        /// A smaller set than a door's, with no alarm, sabotage, emergency or initializing states.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return new List<State>()
                {
                    State.connected,
                    State.open,
                    State.closed,
                    State.offline,
                    State.noLicense
                };
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Unlike a door, no zones are searched. The list holds only the ParentId match, or null
        /// when none exists.
        /// </summary>
        public override IEnumerable<AppObject> GetParents(IEnumerable<AppObject> elements)
        {
            return new List<AppObject>() { elements.Where(e => e.Id == ParentId).FirstOrDefault() };
        }


        public override bool IsTheSame(AppObject objectToCompare)
        {
            bool ItIs = false;
            if (objectToCompare is CaltetoLocker objectToCompareCaltetoLocker)
            {
                // Matches on the ExtDoorID of the locker record; an object that is not a
                // CaltetoLocker never matches.
                ItIs = Locker.ExtDoorID == objectToCompareCaltetoLocker.Locker.ExtDoorID;
            }
            return ItIs;
        }

        /// <summary>
        /// The base CaltetoDoor copy skips lockers, so only Locker is carried over here, not Door.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            if (anotherAppObject is CaltetoLocker objectToCopy)
            {
                Locker = objectToCopy.Locker;
            }
        }



        #endregion



    }
}
