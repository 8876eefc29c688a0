/*
 * Models a user group as a bindable view model that also round-trips through XML. The runtime
 * lists of panels and card types are rebuilt from stored ids on load and collapsed back to ids on
 * save. After the parameterless or old-user constructor, callers must run OnConfigLoad with
 * non-null panel and card lists before Panels or UserTypeHasChangedCommand are used, and must run
 * OnConfigSave before serialising. Administrators get every panel, every permission-bearing device
 * and every card type, all computed at load and cleared at save rather than stored. Password
 * ageing is kept as XML duration strings with TimeSpan views over them.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Utilities.Bindable;
using DorsaTor.CachedBitmapImages;
using Seldelor.Utilities.Bindable;

namespace DorsaTor.Essential
{
    [Serializable]
    public class GroupWithUsers : BindableBaseWithCollection<User>, IGroupOrUserViewModel, IElement, Calsavex.NIS.Common.Entities.IIdentifiable
    {
        private string _passwordDurationString;
        private string _previousPasswordDurationString;
        private bool _rememberPasswords;
        #region Properties
        /// <summary>
        /// Marked NonSerialized, so OnConfigLoad and InitClonedGroup recreate it instead of having
        /// it carried over.
        /// </summary>
        [NonSerialized]
        private RelayCommand userTypeHasChangedCommand;
        public long Id { get; set; }
        /// <summary>
        /// Reads and replaces the base class's Items list, so serialising Users stores the group's
        /// members.
        /// </summary>
        public List<User> Users
        {
            get { return Items; }
            set { Items = value; }
        }
        /// <summary>
        /// Runtime selection only. PanelsIds is what gets persisted, and RefreshPanelsAndDevicesIds
        /// and OnConfigSave convert between the two.
        /// </summary>
        [XmlIgnore]
        public List<Panel> Panels { get; set; }
        public List<long> PanelsIds { get; set; }
        [XmlIgnore]
        public List<Panel> AllPanels { get; private set; }
        [XmlIgnore]
        public List<CardSettings> AllCardTypes { get; private set; }
        public List<CardSettings> CardTypes { get; set; }
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                // DisplayName is built from Name, so its change is announced as well.
                SetProperty(ref name, value);
                OnPropertyChanged("DisplayName");
            }
        }
        public UserType Type { get; set; }
        public bool QuickAccessToPanels { get; set; }
        public bool FilesOnServerAccess { get; set; }
        public bool HasToCommentAlarm { get; set; }
        public bool ShowTechnicalAlarms { get; set; }
        public bool CanMinimize { get; set; }
        public bool CanCloseApp { get; set; }
        public bool DisableConfirmingFromAlarmBar { get; set; }
        public bool EnableSortAlarmBar { get; set; }
        public bool CanMuteAlarms { get; set; }
        public bool ManualAlarmFiltersActualization { get; set; }
        public bool ShowEventsMenu { get; set; }
        private bool enableIdleTime;
        /// <summary>
        /// Unlike the SetProperty-based properties, this raises a change notification on every set,
        /// even when the value is unchanged.
        /// </summary>
        public bool EnabledIdleTime
        {
            get { return enableIdleTime; }
            set { enableIdleTime = value; OnPropertyChanged("EnabledIdleTime"); }
        }
        private bool enableIdleTimeLogout;
        public bool EnabledIdleTimeLogout
        {
            get { return enableIdleTimeLogout; }
            set { enableIdleTimeLogout = value; OnPropertyChanged("EnabledIdleTimeLogout"); }
        }
        /// <summary>
        /// Field initialisers run for every constructor, including the one the XML serialiser uses,
        /// so 10 and 5 remain whenever the stored XML lacks these elements.
        /// </summary>
        private int timeIdleLogout = 10;
        public int TimeIdleLogout
        {
            get
            {
                return timeIdleLogout;
            }
            set
            {
                SetProperty(ref timeIdleLogout, value);
            }
        }
        private int timeIdle = 5;
        public int TimeIdle
        {
            get
            {
                return timeIdle;
            }
            set
            {
                SetProperty(ref timeIdle, value);
            }
        }
        private bool enabledSleeper;
        public bool EnabledSleeper
        {
            get { return enabledSleeper; }
            set { enabledSleeper = value; OnPropertyChanged("EnabledSleeper"); }
        }
        private int timeDown;
        public int TimeDown
        {
            get
            {
                return timeDown;
            }
            set
            {
                SetProperty(ref timeDown, value);
            }
        }
        private int timeUp;
        public int TimeUp
        {
            get
            {
                return timeUp;
            }
            set
            {
                SetProperty(ref timeUp, value);
            }
        }
        private int timeSleeper;
        public int TimeSleeper
        {
            get
            {
                return timeSleeper;
            }
            set
            {
                SetProperty(ref timeSleeper, value);
            }
        }
        private string sleeperBackground;
        public string SleeperBackground
        {
            get
            {
                return sleeperBackground;
            }
            set
            {
                SetProperty(ref sleeperBackground, value);
            }
        }

        private static readonly TimeSpan DefaultPasswordDuration = new TimeSpan(30, 0, 0, 0);

        [XmlIgnore]
        public TimeSpan PasswordDuration
        {
            // XmlConvert uses ISO 8601 durations, so 30 days is stored as P30D. An unset string
            // reads as zero through PasswordDurationString.
            get { return XmlConvert.ToTimeSpan(PasswordDurationString); }
            set
            {
                // HasPasswordDuration depends on this value, so its notice is raised only when
                // SetProperty reports a change.
                if(SetProperty(ref _passwordDurationString, XmlConvert.ToString(value)))
                {
                    OnPropertyChanged("HasPasswordDuration");
                }
            }
        }

        [XmlElement("PasswordDuration")]
        public string PasswordDurationString
        {
            get
            {
                // Null or empty, as after deserialising XML without this element, is turned into
                // the zero duration so the TimeSpan getter never parses an empty string.
                if(string.IsNullOrEmpty(_passwordDurationString))
                {
                    _passwordDurationString = XmlConvert.ToString(TimeSpan.Zero);
                }
                return _passwordDurationString;
            }
            set
            {
                _passwordDurationString = value;
            }
        }

        [XmlIgnore]
        public bool HasPasswordDuration
        {
            get
            {
                // A negative duration also counts as no duration.
                return PasswordDuration > TimeSpan.Zero;
            }
            set
            {
                // Setting the current value does nothing, so switching on keeps a positive
                // duration that is already set.
                if(HasPasswordDuration != value)
                {
                    if(HasPasswordDuration)
                    {
                        // Switching off clears both durations and the remember flag; switching on
                        // sets both durations to the 30-day default and enables remembering.
                        PasswordDuration = TimeSpan.Zero;
                        RememberPasswordDuration = TimeSpan.Zero;
                        RememberPasswords = false;
                    }
                    else
                    {
                        PasswordDuration = DefaultPasswordDuration;
                        RememberPasswordDuration = DefaultPasswordDuration;
                        RememberPasswords = true;
                    }
                }
            }
        }

        [XmlElement("RememberPasswordDuration")]
        public string RememberPasswordDurationString
        {
            get
            {
                // Same normalisation as PasswordDurationString.
                if(string.IsNullOrEmpty(_previousPasswordDurationString))
                {
                    _previousPasswordDurationString = XmlConvert.ToString(TimeSpan.Zero);
                }
                return _previousPasswordDurationString;
            }
            set
            {
                _previousPasswordDurationString = value;
            }
        }

        [XmlIgnore]
        public TimeSpan RememberPasswordDuration
        {
            get { return XmlConvert.ToTimeSpan(RememberPasswordDurationString); }
            set
            {
                // Unlike PasswordDuration, this notifies no dependent property.
                SetProperty(ref _previousPasswordDurationString, XmlConvert.ToString(value));
            }
        }

        public bool RememberPasswords
        {
            get { return _rememberPasswords; }
            set
            {
                SetProperty(ref _rememberPasswords, value);
            }
        }

        public List<long> DevicesIds { get; set; }
        public List<long> AlarmExcludedDevicesIds { get; set; }
        public List<Restriction> Restrictions { get; set; }
        public RelayCommand UserTypeHasChangedCommand { get { return userTypeHasChangedCommand; } }
        #endregion
        #region Constructors
        /// <summary>
        /// The backing field is still null here, so the white default is always set; deserialised
        /// values overwrite it afterwards.
        /// </summary>
        public GroupWithUsers()
        {
            if (SleeperBackground == null)
            {
                SleeperBackground = "#FFFFFF";
            }
        }
        public GroupWithUsers(List<Panel> allPanels, List<CardSettings> allCardTypes)
        {
            Id = Kernel.GetNewId();
            // Example: id 42 yields the translated word for Group followed by 42.
            Name = string.Format("{0} {1}", Translation.dictionary.Instance["Group"], Id);
            SetDefaultSettings();
            OnConfigLoad(allPanels, allCardTypes);
        }
        /// <summary>
        /// Unlike the list-taking constructor, this one does not call OnConfigLoad, so AllPanels
        /// stays null until the caller runs it.
        /// </summary>
        public GroupWithUsers(Calsavex.NIS.Common.User oldUser)
        {
            Id = Kernel.GetNewId();
            LoadFromOldUser(oldUser);
        }
        #endregion
        #region Methods
        private void SetDefaultSettings()
        {
            Type = UserType.User;
            QuickAccessToPanels = true;
            ShowTechnicalAlarms = true;
            FilesOnServerAccess = true;
            CanMinimize = true;
            EnabledSleeper = false;
            EnabledIdleTime = false;
            EnabledIdleTimeLogout=false;
            TimeDown = 3;
            TimeUp = 5;
            TimeSleeper = 10;
            SleeperBackground = "#FFFFFF";
            // Lists start empty rather than null, so that OnConfigSave can clear them and
            // RefreshPanelsAndDevicesIds can filter by PanelsIds.
            Restrictions = new List<Restriction>();
            CardTypes = new List<CardSettings>();
            AlarmExcludedDevicesIds = new List<long>();
            PanelsIds = new List<long>();
            DevicesIds = new List<long>();
            Users = new List<User>();
        }

        public bool RemoveRestriction(long elemId)
        {
            bool result = false;
            if (Restrictions != null)
            {
                // Returns true when at least one restriction with that element id was removed; a
                // null list gives false.
                result = Restrictions.RemoveAll(x => x.ElementID == elemId) > 0;
            }
            return result;
        }
        private void LoadFromOldUser(Calsavex.NIS.Common.User oldUser)
        {
            Type = oldUser.Type;
            // Admins need no stored panel ids, because RefreshPanelsAndDevicesIds grants them
            // every panel at load.
            if (Type != UserType.Admin)
            {
                PanelsIds = oldUser.MyPanelIds.Select(x => x.Id).ToList();
            }
            if (Type == UserType.Manager)
            {
                // Other types leave CardTypes null here; admins receive the full card list at
                // load.
                CardTypes = oldUser.CardTypes;
            }
            AlarmExcludedDevicesIds = oldUser.AlarmExcludedDevicesIds;
            QuickAccessToPanels = oldUser.quickAccessToPanels;
            FilesOnServerAccess = oldUser.FilesOnServerAccess;
            HasToCommentAlarm = oldUser.HasToCommentAlarm;
            ShowTechnicalAlarms = oldUser.ShowTechnicalAlarms;
            CanMinimize = oldUser.CanMinimize;
            CanCloseApp = oldUser.canCloseApp;
            ShowEventsMenu = oldUser.ShowEventsMenu;
            // Copied as raw strings, so the stored duration format passes through without being
            // parsed.
            PasswordDurationString = oldUser.PasswordDurationString;
            RememberPasswordDurationString = oldUser.RememberPasswordDurationString;
            DevicesIds = oldUser.DevicesIds;
            RememberPasswords = oldUser.RememberPasswords;
            // Restrictions are not taken from the old user; the list starts empty.
            Restrictions = new List<Restriction>();
        }
        public void OnConfigLoad(List<Panel> allPanels, List<CardSettings> allCardTypes)
        {
            // allPanels must be non-null, because the refresh enumerates it for every user type.
            userTypeHasChangedCommand = new RelayCommand(UserTypeHasChanged, null);
            AllPanels = allPanels;
            AllCardTypes = allCardTypes;
            RefreshPanelsAndDevicesIds();
        }
        public void AddUser(User user)
        {
            AddItem(user);
        }
        public void RemoveUser(User user)
        {
            RemoveItem(user);
        }
        public void OnConfigSave()
        {
            // Panels must already be filled, which OnConfigLoad does.
            PanelsIds = Panels.Select(x => x.Id).ToList();
            // Admin ids and card types are emptied because RefreshPanelsAndDevicesIds recomputes
            // them from the full lists on the next load.
            if (Type == UserType.Admin)
            {
                PanelsIds.Clear();
                // DevicesIds must be non-null here for administrators, or Clear throws.
                DevicesIds.Clear();
                CardTypes = new List<CardSettings>();
            }
        }
        /// <summary>
        /// Type is a plain auto-property with no change notice, so this command handler recomputes
        /// admin data and announces Type and everything derived from it.
        /// </summary>
        private void UserTypeHasChanged(object parameter)
        {
            RefreshPanelsAndDevicesIds();
            OnPropertyChanged("Type");
            OnPropertyChanged("Panels");
            OnPropertyChanged("DevicesIds");
            OnPropertyChanged("DisplayName");
            OnPropertyChanged("CardTypes");
        }
        private void RefreshPanelsAndDevicesIds()
        {
            if (Type == UserType.Admin)
            {
                // Admins get every panel, every CommonSystem object in the current application
                // that implements IPermission, and the same AllCardTypes list instance.
                PanelsIds = AllPanels.Select(x => x.Id).ToList();
                DevicesIds = Calsavex.NIS.Common.ClientSide.ClientSide.Instance.CurrentAppObjects.OfType<CommonSystem>().Where(x => x is IPermission).Select(x => x.Id).ToList();
                CardTypes = AllCardTypes;
            }
            // Runs for every user type; for non-admins PanelsIds must already be non-null, and ids
            // missing from AllPanels produce no entry.
            Panels = AllPanels.Where(x => PanelsIds.Contains(x.Id)).ToList();
        }
        public GroupWithUsers ObtainClone(string name)
        {
            // The clone receives the original's own Panels list instance, so edits to that list
            // show in both groups until one of them replaces it.
            GroupWithUsers clonedGroup = Cloner.CloneObject(this);
            clonedGroup.Name = name;
            clonedGroup.Panels = Panels;
            clonedGroup.AllPanels = this.AllPanels;
            clonedGroup.AllCardTypes = this.AllCardTypes;
            clonedGroup.InitClonedGroup();
            return clonedGroup;
        }
        /// <summary>
        /// Gives the clone a new id, no members, and its own command bound to its own handler.
        /// </summary>
        private void InitClonedGroup()
        {
            userTypeHasChangedCommand = new RelayCommand(UserTypeHasChanged, null);
            Id = Kernel.GetNewId();
            Users = new List<User>();
        }
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Recomputed on every read: Name followed by element 0 of the type's translation in
        /// brackets.
        /// </summary>
        public string DisplayName { get { return string.Format("{0} [{1}]", Name, Type.ObtainTranslation()[0]); } }

        /// <summary>
        /// UI selection state, kept out of both XML and binary serialisation.
        /// </summary>
        [XmlIgnore]
        public bool IsDirectlySelected
        {
            get { return isDirectlySelected; }
            set
            {
                SetProperty(ref isDirectlySelected, value);
                OnPropertyChanged("IsDirectlySelected");
            }
        }

        [NonSerialized]
        private bool isDirectlySelected;

        /// <summary>
        /// Editing state, likewise kept out of serialised output.
        /// </summary>
        [XmlIgnore]
        public bool PanelsAreEdited
        {
            get { return panelsAreEdited; }
            set
            {
                SetProperty(ref panelsAreEdited, value);
            }
        }

        [NonSerialized]
        private bool panelsAreEdited;

        #endregion
    }
}
