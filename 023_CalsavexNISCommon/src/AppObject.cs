using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Entities;
using Logs.Enum;
using Seldelor.Utilities.Bindable;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Base of every device and element of the system. The configuration (id, name, owner and
    /// what a subclass adds) is stored as XML and sent to clients; the states are kept at run
    /// time only and change through Kernel.SetState, which tells the clients and the triggers.
    /// </summary>
    [Serializable]
    public class AppObject : BindableBase, IElement, IIdentifiable, IIdentifiable<long>, INameable, IOwner, IComparable
    {
        protected static readonly IEnumerable<AppObject> s_emptyParents = new AppObject[0];

        private string _name;
        private StateTable _states = new StateTable();
        private List<long> _streamIds = new List<long>();

        public AppObject()
        {
        }

        /// <summary>
        /// A new object takes its Id from the range this process holds (a client asks the server
        /// for ranges), so the objects built with it can be linked to it at once. Objects read
        /// back from XML keep theirs.
        /// </summary>
        public AppObject(string name)
        {
            _name = name;
            Id = Kernel.GetNewId();
        }

        #region Configuration

        public long Id { get; set; }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public ClientType Owner { get; set; }

        public string DeviceElementInformation { get; set; }

        /// <summary>
        /// Ids of the camera streams linked to the element; device logs carry them.
        /// </summary>
        public List<long> StreamIds
        {
            get { return _streamIds; }
            set { _streamIds = value ?? new List<long>(); }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public virtual string DisplayName
        {
            get { return Name; }
        }

        #endregion Configuration

        #region States

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public StateTable States
        {
            get { return _states; }
            set { _states = value ?? new StateTable(); }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public bool IsConnected
        {
            get { return HasActive(State.connected); }
        }

        /// <summary>
        /// Set through the noLicense state by the key policy.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public bool IsLicenseExpired
        {
            get { return HasActive(State.noLicense); }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public string StringStates { get; set; }

        /// <summary>
        /// The value of the state; 0 for a state that was never set.
        /// </summary>
        public int GetStateValue(State state)
        {
            return Math.Max(0, States[state]);
        }

        public bool HasActive(State state)
        {
            return Tools.IntToBool(States[state]);
        }

        /// <summary>
        /// Stores the value; true only when it changed (a state never set counts as 0).
        /// </summary>
        public virtual bool SetState(State state, int val)
        {
            var current = States[state];
            if (current == val || (current < 0 && val == 0))
            {
                return false;
            }
            States[state] = val;
            return true;
        }

        /// <summary>
        /// The simulator's own state change, with no kernel behind it; a change goes into the
        /// simulator's log, whose new entries refresh its state buttons.
        /// </summary>
        public virtual bool SetStateInSim(State state, int val)
        {
            bool changed = SetState(state, val);
            if (changed)
            {
                LogsEngingeSim.Instance.AddLogSim(new DescriptionLog(Name, state, val));
            }
            return changed;
        }

        public virtual bool SetConnectedState(bool value)
        {
            return Kernel.Instance.SetState(this, State.connected, value);
        }

        public virtual void SetValue(double value)
        {
        }

        /// <summary>
        /// The operator has confirmed the alarm: the program alarm state is cleared.
        /// </summary>
        public void CommitAlarm()
        {
            Kernel.Instance.SetState(this, State.alarmProgram, false);
        }

        public void UpdateStringStates()
        {
            StringStates = GetStringStates();
        }

        /// <summary>
        /// "No licence", "Not connected", or "Connected" followed by the other active states,
        /// translated and separated by commas.
        /// </summary>
        public virtual string GetStringStates()
        {
            if (IsLicenseExpired)
            {
                return dictionary.Instance["noLicense"];
            }
            if (!IsConnected)
            {
                return dictionary.Instance["Not connected"];
            }
            var builder = new StringBuilder(dictionary.Instance["Connected"]);
            foreach (var pair in States.Where(x => x.Value.IntToBool() && x.Key != State.connected && x.Key != State.license))
            {
                builder.Append(", ").Append(dictionary.Instance[pair.Key.ToString()]);
            }
            return builder.ToString();
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public virtual IEnumerable<State> PossibleStates
        {
            get { return new List<State> { State.connected }; }
        }

        /// <summary>
        /// The sets of states that can be active together, beyond the single states.
        /// </summary>
        public virtual IEnumerable<List<State>> GetPossiblePairState()
        {
            return new List<List<State>>();
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public virtual IEnumerable<LogType> PossibleLogTypes
        {
            get { return new List<LogType>(); }
        }

        #endregion States

        #region Orders

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public virtual IEnumerable<Order> PossibleOrders
        {
            get { return new List<Order>(); }
        }

        /// <summary>
        /// Runs an order on the element; the base knows no order kinds.
        /// </summary>
        internal virtual void DoCommand(Order order)
        {
        }

        #endregion Orders

        #region Structure

        public virtual IEnumerable<AppObject> GetParents(IEnumerable<AppObject> elements)
        {
            return s_emptyParents;
        }

        public virtual IEnumerable<AppObject> GetLogicalParents(IEnumerable<AppObject> elements)
        {
            return s_emptyParents;
        }

        /// <summary>
        /// The element among objects that should become the parent of this one after an import;
        /// null keeps the parent it has.
        /// </summary>
        public virtual AppObject GetNewParent(IEnumerable<AppObject> objects)
        {
            return null;
        }

        /// <summary>
        /// The default children that a new device of this type comes with.
        /// </summary>
        public virtual IEnumerable<AppObject> GenerateChildren()
        {
            return new List<AppObject>();
        }

        #endregion Structure

        #region Comparison and copying

        /// <summary>
        /// Whether the other object stands for the same element (in an imported configuration):
        /// same type and same name.
        /// </summary>
        public virtual bool IsTheSame(AppObject objectToCompare)
        {
            return objectToCompare != null && objectToCompare.GetType() == GetType() && objectToCompare.Name == Name;
        }

        /// <summary>
        /// Takes over the settings of an imported element; the name only with actualiseNames.
        /// </summary>
        public virtual void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            if (anotherAppObject != null && actualiseNames)
            {
                Name = anotherAppObject.Name;
            }
        }

        /// <summary>
        /// Takes over every stored setting of the changed copy of this element, so the holders of
        /// this instance see the new configuration.
        /// </summary>
        internal virtual void CopyPropFromObject(AppObject device)
        {
            Tools.CopyPropsFromObj(this, device);
        }

        /// <summary>
        /// 0 when the other object has the same configuration, -1 otherwise (no sort order).
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            return Tools.CompareTo(this, obj);
        }

        #endregion Comparison and copying

        #region After a configuration change

        /// <summary>
        /// A system added to the configuration connects at once when it should.
        /// </summary>
        public void Load()
        {
            (this as CommonSystem)?.ConnectIfShoudBe();
        }

        /// <summary>
        /// A changed system connects again with its new settings.
        /// </summary>
        public void Reload()
        {
            Unload();
            Load();
        }

        /// <summary>
        /// A removed or changed system is disconnected.
        /// </summary>
        public void Unload()
        {
            var system = this as CommonSystem;
            if (system != null && system.IsConnected)
            {
                system.Disconnect();
                Kernel.Instance.SetState(this, State.connected, false);
            }
        }

        #endregion After a configuration change

    }
}
