/*
 * Wraps one SDoor lock-system door as a tree element. It mirrors the door's name and description,
 * exposes battery, audit and opening-mode values read from Door.DBDoor, and declares which states,
 * orders and log types the element supports. DoCommand turns an order into a call on the Calteto
 * root found through AppObjects, naming only this door's Id. GetParents links the door to its
 * direct parent and to every CaltetoZone that lists its external door ID. IsTheSame and
 * CopyPropertiesFromAnother match and refresh doors by Door.Id, passing over objects whose exact
 * type is CaltetoLocker. Many members read Door.DBDoor directly, so Door must be set before they
 * are used.
 */
using Logs.Enum;
using Calteto;
using Calteto.Elements;
using Calteto.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Element for one door of the lock system. The XmlInclude attributes let XML serialization
    /// write and read lockers, hotel rooms and suites through a CaltetoDoor-typed member.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(CaltetoLocker))]
    [XmlInclude(typeof(CaltetoHotelRoom))]
    [XmlInclude(typeof(CaltetoHotelSuite))]
    public class CaltetoDoor : SystemElem
    {
        #region fileds

        /// <summary>
        /// Backing field for Door. It stays null until the SDoor constructor, the Door setter or a
        /// copy fills it.
        /// </summary>
        SDoor door;
        #endregion

        #region constructors
        public CaltetoDoor()
        {
            if (Door != null)
            {
                DeviceElementInformation = Door.DBDoor.Description;
            }
        }

        /// <summary>
        /// Gives the element a name, parent and owner but no door. Door stays null, so members that
        /// read Door.DBDoor must not be used until it is set.
        /// </summary>
        public CaltetoDoor(string name, long parentId, ClientSide.ClientType rootOwner)
            : base(name, parentId)
        {
            Owner = rootOwner;
        }

        /// <summary>
        /// door and door.DBDoor must be non-null: the name is read from door before chaining, and
        /// the description is read right after Door is assigned.
        /// </summary>
        public CaltetoDoor(SDoor door, long parentId, ClientSide.ClientType rootOwner)
            : this(door.Name, parentId, rootOwner)
        {
            Door = door;
            DeviceElementInformation = Door.DBDoor.Description;
        }
        #endregion

        #region properties

        public SDoor Door
        {
            get
            {
                return door;
            }
            set
            {
                // Name is copied from the field SetProperty just updated, and assigning null
                // leaves the old Name in place. BatteryStatus is computed from Door, so its change
                // notice is raised on every assignment, null included.
                SetProperty(ref door, value, "Door");
                if (value != null)
                {
                    Name = door.Name;
                }
                OnPropertyChanged("BatteryStatus");
            }
        }

        /// <summary>
        /// A DBDoor value of -1 shows the translated "Unknown"; any other value is shown as a
        /// percentage, so 80 becomes "80%".
        /// </summary>
        [XmlIgnore]
        public virtual string BatteryStatus => (Door.DBDoor.BatteryStatus == -1) ? Translation.dictionary.Instance["Unknown"] : Door.DBDoor.BatteryStatus + "%";

        /// <summary>
        /// Reads and writes go straight through to Door.DBDoor. Nothing is kept on the element
        /// itself, and the value is left out of XML.
        /// </summary>
        [XmlIgnore]
        public virtual int AuditOnKeys
        {
            get
            {
                return Door.DBDoor.AuditOnKeys;
            }
            set
            {
                Door.DBDoor.AuditOnKeys = value;
            }
        }

        /// <summary>
        /// Builds translated names for the OpeningMode values in the order Enum.GetValues returns
        /// them (sorted by underlying value) and leaves out the last three. Each value's name is
        /// the key into the translation dictionary. With five values only the first two are listed;
        /// with three or fewer the list is empty.
        /// </summary>
        public List<string> GetOpeningModeList()
        {
            var list = System.Enum.GetValues(typeof(OpeningMode));
            var names = new List<string>();

            for (var i = 0; i < list.Length - 3; i++)
            {
                names.Add(Translation.dictionary.Instance[list.GetValue(i).ToString()]);
            }

            return names;
        }

        /// <summary>
        /// The cast expects DBDoor to be a CaltetoDBDoor; for any other type the cast yields null and
        /// the access throws.
        /// </summary>
        [XmlIgnore]
        public virtual int OpeningMode
        {
            get
            {
                return (Door.DBDoor as global::Calteto.CaltetoDB.CaltetoDBDoor).OpeningMode;
            }
            set
            {
                (Door.DBDoor as global::Calteto.CaltetoDB.CaltetoDBDoor).OpeningMode = value;
            }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return new List<State>()
                {
                    State.initializing,
                    State.connected,
                    State.open,
                    State.closed,
                    State.alarm,
                    State.alarmProgram,
                    State.openToLong,
                    State.offline,
                    State.sabotage,
                    State.emergency_open,
                    State.emergency_close,
                    State.noLicense
                };
            }
        }
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // An offline door accepts no orders, so the list is empty. Otherwise all six
                // orders that DoCommand handles are offered.
                if (this.HasActive(State.offline))
                {
                    return new List<Order>();
                }
                return new List<Order>()
                {
                    new Order(OrderKind.openDoor),
                    new Order(OrderKind.emergencyOpen),
                    new Order(OrderKind.emergencyClose),
                    new Order(OrderKind.endOfEmergency),
                    new Order(OrderKind.startOfficeMode),
                    new Order(OrderKind.endOfficeMode)
                };
            }

        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The door-specific types come first, and the base element's types are appended
                // after them, so the result holds both.
                var PossibleLogTypes = new List<LogType>()
                {
                    LogType.doorOpened,
                    LogType.doorClosed,
                    LogType.doorReleased,
                    LogType.doorBolted,
                    LogType.battery,
                    LogType.refreshedOnline,
                    LogType.emergencyOpen,
                    LogType.emergencyClose,
                    LogType.startOfEmergency,
                    LogType.endOfEmergency,
                    LogType.startOfOfficeMode,
                    LogType.endOfOfficeMode,
                    LogType.offlineOrder,
                    LogType.offlineOpen,
                    LogType.offlineGranting,
                    LogType.offlineNoGranting,
                    LogType.offlineNoAccessGranting,
                    LogType.offlineValidateOpening,
                    LogType.doorForced,
                    LogType.officeMode
                };

                PossibleLogTypes.AddRange(base.PossibleLogTypes);
                return PossibleLogTypes;
            }
        }

        public override IEnumerable<AppObject> GetParents(IEnumerable<AppObject> elements)
        {
            List<AppObject> parents = new List<AppObject>();
            // The first entry is the element whose Id equals ParentId, or null when none matches.
            // Zones are then added when their ListOfDoors contains this door's ExtDoorID, so a
            // door listed in two zones yields three entries. Zones with no ListOfDoors add
            // nothing, and neither does any zone when Door is null.
            parents.Add(elements.Where(e => e.Id == ParentId).FirstOrDefault());
            var zones = elements.ToList().OfType<CaltetoZone>().ToList();
            foreach (var el in zones)
            {
                if (el.Zone.ListOfDoors != null)
                {
                    if (Door != null && el.Zone.ListOfDoors.Contains(Door.DBDoor.ExtDoorID))
                    {
                        parents.Add(el);
                    }
                }
            }

            return parents;
        }

        internal override void DoCommand(Order order)
        {

            // The root of this element is looked up through AppObjects; if it is not a Calteto,
            // the order is dropped without effect. Each handled order passes a one-item list
            // holding this door's Id, and any other order kind is ignored.
            if ((SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.FindRoot(this) as Calteto) is Calteto host)
            {
                switch (order.Kind)
                {
                    case OrderKind.openDoor:
                        host.OpenDoor(false, new List<string> { Door.Id });
                        break;
                    case OrderKind.emergencyOpen:
                        {
                            host.EmergencyOpenDoor(false, new List<string> { Door.Id });
                            break;
                        }
                    case OrderKind.emergencyClose:
                        {
                            host.EmergencyCloseDoor(false, new List<string> { Door.Id });
                            break;
                        }
                    case OrderKind.endOfEmergency:
                        {
                            host.EndOfEmergencyCloseDoor(false, new List<string> { Door.Id });
                            break;
                        }
                    case OrderKind.startOfficeMode:
                        {
                            host.StartOfficeModeDoor(false, new List<string> { Door.Id });
                            break;
                        }
                    case OrderKind.endOfficeMode:
                        {
                            host.EndOfficeModeDoor(false, new List<string> { Door.Id });
                            break;
                        }
                    default:
                        break;
                }
            }
        }


        public override bool IsTheSame(AppObject objectToCompare)
        {
            bool ItIs = false;
            // Two doors match when their Door.Id values are equal. An object whose exact type is
            // CaltetoLocker never matches here; lockers are compared by CaltetoLocker's own
            // override on the external door ID.
            if (objectToCompare is CaltetoDoor objectToCompareCaltetoDoor && objectToCompare.GetType() != typeof(CaltetoLocker))
            {
                ItIs = Door.Id == objectToCompareCaltetoDoor.Door.Id;
            }
            return ItIs;
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            // Base properties are copied first. Door is then taken from the other element unless
            // its exact type is CaltetoLocker, and going through the setter also refreshes Name
            // and raises the BatteryStatus notice.
            if (anotherAppObject is CaltetoDoor objectToCopy && objectToCopy.GetType() != typeof(CaltetoLocker))
            {
                Door = objectToCopy.Door;
            }
        }

        #endregion
    }
}
