/*
 * Defines client event filters that decide which logs a list shows, using per-category Show flags,
 * include and exclude id lists and per-event-kind switches, plus the Filters collection that
 * stores them through ItemsConfigurationFromDataBase. InFilter checks a log against the include
 * lists according to its runtime type, then lets an EvkindColor entry for the log's kind override
 * a positive result. Id 0 is reserved for the built-in All filter: InFilter and ObtainAppObjects
 * accept everything for it, Filters.Obtain builds it on request, and Filters.Save strips it before
 * storing. CompareTo on Filter and EvkindColor compares public properties by reflection and
 * returns only 0 or -1, so it acts as an equality test rather than an ordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Translation;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using Utilities;
using LogsTools = Utilities.LogsTools;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// dla klienta konstruuje filtr zdarzeń, czyli jakie zdarzenia pokazywać mają w określonym celu, na określonej liście.
    /// Można utworzyć BLACK filter lub WHITE filter
    /// </summary>
    [Serializable]
    public class Filter : IComparable, IElement, IIdentifiable, INameable
    {
        public Filter()
        {
            // Every Show flag starts true and every list starts empty but non-null. Because
            // InFilter needs ids in the Included lists, a new filter with a non-zero Id passes
            // only application logs and alarms whose DevId is 0.
            SetDefaultSettings();
        }

        private void SetDefaultSettings()
        {
            ShowDevices = true;
            ShowApplications = true;
            ShowVirtualZones = true;
            ShowAC = true;
            ShowUsers = true;
            ShowVirtualVariables = true;
            ExcludedDeviceIds = new List<long>();
            ExcludedUserIds = new List<long>();
            ExcludedPersonIds = new List<long>();
            ExcludedVirtualZonesIds = new List<long>();
            ExcludedVirtualZoneCompositionIds = new List<long>();
            EventsTypesAndColors = new List<EvkindColor>();
            ExcludedVirtualVariableIds = new List<long>();
            IncludedDeviceIds = new List<long>();
            IncludedUserIds = new List<long>();
            IncludedPersonIds = new List<long>();
            IncludedVirtualZonesIds = new List<long>();
            IncludedVirtualZoneCompositionIds = new List<long>();
            IncludedVirtualVariableIds = new List<long>();
        }

        public string Name { get; set; }

        [IgnorePropertyOnComparasion]
        public long Id { get; set; }

        /// <summary>
        ///     Gets or sets Czy pokazywać urządzenia
        /// </summary>
        public bool ShowDevices { get; set; }

        /// <summary>
        ///     Gets or sets Czy pokazywać Użytkowników
        /// </summary>
        public bool ShowUsers { get; set; }

        /// <summary>
        ///     Gets or sets Czy pokazywać Systemy Kontroli Dostępu
        /// </summary>
        public bool ShowAC { get; set; }

        /// <summary>
        ///     Gets or sets Czy pokazywać Wirtualne Strefy
        /// </summary>
        public bool ShowVirtualZones { get; set; }

        /// <summary>
        ///     Gets or sets Czy pokazywać Aplikację
        /// </summary>
        public bool ShowApplications { get; set; }

        /// <summary>
        ///     Gets or sets Czy pokazywać zmienne wirtualne
        /// </summary>
        public bool ShowVirtualVariables { get; set; }

        /// <summary>
        ///     Gets or sets Listę Identyfikatorów urządzeń uwzględnionych jeżeli ShowDevices == TRUE
        /// </summary>
        public List<long> IncludedDeviceIds { get; set; }

        /// <summary>
        ///     Gets or sets Listę Identyfikatorów Użytkowników uwzględnionych jeżeli ShowUsers == TRUE
        /// </summary>
        public List<long> IncludedUserIds { get; set; }
        public List<long> IncludedPersonIds { get; set; }

        /// <summary>
        ///     Gets or sets Listę Identyfikatorów Stref wirtualnych uwzględnionych jeżeli ShowVirtualZones == TRUE
        /// </summary>
        public List<long> IncludedVirtualZonesIds { get; set; }

        /// <summary>
        ///     Gets or sets Listę Identyfikatorów zmiennych wirtualnych uwzględnionych jeżeli ShowVirtualVariables == TRUE
        /// </summary>
        public List<long> IncludedVirtualVariableIds { get; set; }

        /// <summary>
        ///     Gets or sets Listę Kompozycji Stref wirtualnyc uwzględnionych jeżeli ShowVirtualZones == TRUE
        /// </summary>
        public List<long> IncludedVirtualZoneCompositionIds { get; set; }

        /// <summary>
        ///     Gets or sets Listę Identyfikatorów urządzeń nieuwzględnionych jeżeli ShowDevices == TRUE
        /// </summary>
        public List<long> ExcludedDeviceIds { get; set; }

        /// <summary>
        ///     Gets or sets Listę Identyfikatorów Użytkowników nieuwzględnionych jeżeli ShowUsers == TRUE
        /// </summary>
        public List<long> ExcludedUserIds { get; set; }
        public List<long> ExcludedPersonIds { get; set; }

        /// <summary>
        ///     Gets or sets Listę Identyfikatorów Stref wirtualnych nieuwzględnionych jeżeli ShowVirtualZones == TRUE
        /// </summary>
        public List<long> ExcludedVirtualZonesIds { get; set; }

        /// <summary>
        ///     Gets or sets Listę identyfikatorów zmiennych wirtualnych nieuwzględnionych jeżeli ShowVirtualVariables = TRUE
        /// </summary>
        public List<long> ExcludedVirtualVariableIds { get; set; }

        /// <summary>
        ///     Gets or sets Listę Kompozycji Stref wirtualnyc nieuwzględnionych jeżeli ShowVirtualZones == TRUE
        /// </summary>
        public List<long> ExcludedVirtualZoneCompositionIds { get; set; }

        /// <summary>
        ///     Gets or sets Listę typów zdarzeń w filtrze
        /// </summary>
        public List<EvkindColor> EventsTypesAndColors { get; set; }

        /// <summary>
        /// zwraca dla indywidualnego filtra aplikację klienta.
        /// </summary>
        internal List<AppObject> ObtainAppObjects()
        {
            // With Id 0 every current app object is returned; otherwise only those whose Id is in
            // IncludedDeviceIds. When ShowDevices is false or there are no current objects, the
            // result is an empty list.
            List<AppObject> currAppObjs = ClientSide.ClientSide.Instance.CurrentAppObjects;

            List<AppObject> objList = new List<AppObject>();

            if (currAppObjs.Count > 0 && ShowDevices)
            {
                foreach (AppObject appObj in currAppObjs)
                    if (IncludedDeviceIds.Contains(appObj.Id) || Id == 0) objList.Add(appObj);
            }
            return objList;
        }

        /// <summary>
        ///     Sprawdza czy zdarzenie znajduje się w filtrze
        /// </summary>
        /// <param name="log">Zdarzenie do sprawdzenia</param>
        /// <returns>Zwraca TRUE jeżeli zdarzenie znajduje się w filtrze</returns>
        public bool InFilter(Log log)
        {
            //filter with all
            if (Id == 0) return true;

            // The blocks below can only set pass to true, never back to false, so a log passes if
            // any category check accepts it.
            bool pass = false;

            // Alarms and AC logs are left out here because they have their own blocks with other
            // conditions; an AC log also needs its person id included.
            if (log is DeviceLog && !(log is Alarm) && !(log is ACLog) && ShowDevices && IncludedDeviceIds.Contains((log as DeviceLog).DevId)) pass = true;

            if (log is UserLog)
            {
                // A user log tied to a device needs both the user and the device included, plus
                // ShowUsers and ShowDevices; without a device, only the user check and ShowUsers
                // apply.
                if ((log as UserLog).Device != null)
                {
                    if (ShowUsers && ShowDevices && IncludedUserIds.Contains((log as UserLog).UserId) && IncludedDeviceIds.Contains((log as UserLog).Device.Id)) pass = true;
                }
                else if (ShowUsers && IncludedUserIds.Contains((log as UserLog).UserId))
                {
                    pass = true;
                }
            }

            if (log is ACLog && ShowAC && ShowDevices && IncludedPersonIds.Contains((log as ACLog).PersonId) && IncludedDeviceIds.Contains((log as ACLog).DevId)) pass = true;
            // Access events are matched by CompositePersonId against IncludedPersonIds, not by a
            // plain person id.
            if ((log is Calsavex.NIS.Common.AccessEvents.AccessEvent) && ShowAC && ShowDevices)
            {
                var log1 = (Calsavex.NIS.Common.AccessEvents.AccessEvent)log;
                if (IncludedPersonIds.Contains(log1.CompositePersonId) && IncludedDeviceIds.Contains(log1.DeviceId))
                    pass = true;
            }

            if (log is VirtualZoneLog && ShowVirtualZones)
            {
                VirtualZoneLog logZone = log as VirtualZoneLog;
                // A zone entry needs both the zone id and the composition id included, while an
                // exit checks only the zone id. Either one also needs an EvkindColor for that kind
                // with InFilter true, so here a missing entry blocks the log, unlike the final
                // step, where a missing entry leaves the result unchanged.
                if (logZone.LType == Logs.Enum.LogType.VirtualZoneLogEntry)
                {
                    if (EventsTypesAndColors.Any(x => x.Kind == Logs.Enum.LogType.VirtualZoneLogEntry && x.InFilter))
                    {
                        if ((IncludedVirtualZonesIds.Contains(logZone.VirtualZoneId) && IncludedVirtualZoneCompositionIds.Contains(logZone.CompositionId))) pass = true;
                    }
                }
                else if (logZone.LType == Logs.Enum.LogType.VirtualZoneLogExit)
                {
                    if (EventsTypesAndColors.Any(x => x.Kind == Logs.Enum.LogType.VirtualZoneLogExit && x.InFilter))
                    {
                        if ((IncludedVirtualZonesIds.Contains(logZone.VirtualZoneId))) pass = true;
                    }
                }
            }

            // Any application log passes when ShowApplications is set; no id list is consulted.
            if (log is AppLog && ShowApplications) pass = true;

            if (log is Alarm)
            {
                // An alarm with DevId 0 is treated as an application alarm and follows
                // ShowApplications; any other alarm needs its device in IncludedDeviceIds.
                if ((log as DeviceLog).DevId != 0)
                {
                    if (ShowDevices && IncludedDeviceIds.Contains((log as DeviceLog).DevId)) pass = true;
                }
                else
                {
                    if (ShowApplications) pass = true;
                }
            }

            if (log is VirtualVariableLog && ShowVirtualVariables)
            {
                VirtualVariableLog logVariable = log as VirtualVariableLog;
                // Both variable log kinds check only the variable id, and both need an enabled
                // EvkindColor entry for their kind.
                if (logVariable.LType == Logs.Enum.LogType.VirtualVariableChangedValue)
                {
                    if (EventsTypesAndColors.Any(x => x.Kind == Logs.Enum.LogType.VirtualVariableChangedValue && x.InFilter))
                    {
                        if (IncludedVirtualVariableIds.Contains(logVariable.VariableId)) pass = true;
                    }
                }
                else if (logVariable.LType == Logs.Enum.LogType.VirtualVariableValidityTimeExpirationError)
                {
                    if (EventsTypesAndColors.Any(x => x.Kind == Logs.Enum.LogType.VirtualVariableValidityTimeExpirationError && x.InFilter))
                    {
                        if ((IncludedVirtualVariableIds.Contains(logVariable.VariableId))) pass = true;
                    }
                }
            }

            if (pass)
            {
                // The first EvkindColor whose Kind equals log.LType decides the result. For
                // example, a device log whose DevId 5 is included still fails if an entry for its
                // kind has InFilter false. With no entry, the earlier true stands. This runs only
                // when pass is true, so an entry can never admit a log that no category accepted.
                EvkindColor ec = (from EvkindColor ev in EventsTypesAndColors.Cast<EvkindColor>() where ev.Kind == log.LType select ev).FirstOrDefault();
                if (ec != null) pass = ec.InFilter;
            }

            return pass;
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Returns -1 when obj is null or of another type. Id carries
            // IgnorePropertyOnComparasion, so two filters that differ only in Id compare as 0.
            int res = 0;
            if (obj != null && obj.GetType() == GetType())
            {
                TypeConverter converter = TypeDescriptor.GetConverter(this);
                foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(GetType()))
                {
                    var ignoreComparison = prop.Attributes.Matches(new IgnorePropertyOnComparasion());
                    if (!ignoreComparison)
                    {
                        // Strings, bools and other IComparable values must CompareTo exactly 0.
                        // Collections go through Tools.Compare, and a collection that passes still
                        // falls through to the ToString check below.
                        if (prop.GetValue(this) is IComparable)
                        {
                            if (((IComparable)prop.GetValue(this)).CompareTo(prop.GetValue(obj)) == 0) continue;
                            return -1;
                        }

                        if (prop.GetValue(this) is ICollection)
                        {
                            if (Tools.Compare((ICollection)prop.GetValue(this), (ICollection)prop.GetValue(obj)) == -1) return -1;
                        }

                        var thisValue = prop.GetValue(this);
                        var objValue = prop.GetValue(obj);
                        // The ToString check is skipped when either side is null, so a null
                        // property on one side and a value on the other does not cause -1 here.
                        if (thisValue != null && objValue != null)
                        {
                            if (thisValue.ToString() != objValue.ToString()) return -1;
                        }
                    }
                }
            }
            else
            {
                res = -1;
            }
            return res;
        }

        #endregion

        /// <summary>
        /// Each access builds a new instance, so changes to one returned filter do not carry over
        /// to the next. Id 0 is what makes InFilter and ObtainAppObjects accept everything, and the
        /// name is looked up in the translation dictionary under the key All.
        /// </summary>
        public static Filter FilterWithAll => new Filter
        {
            Id = 0,
            Name = dictionary.Instance["All"],
        };

        public override string ToString()
        {
            // A filter with no name displays as an empty string rather than null.
            return Name ?? "";
        }
    }

    /// <summary>
    /// odpowiada za wybieranie i usuwanie filtrów
    /// </summary>
    [Serializable]
    public class EvkindColor : IComparable
    {
        public EvkindColor() { }

        /// <summary>
        /// Pairs an event kind with whether that kind is let through. Filter.InFilter reads these
        /// entries both as a precondition for zone and variable logs and as the final override.
        /// </summary>
        public EvkindColor(Logs.Enum.LogType kind, bool inFilter)
        {
            Kind = kind;
            InFilter = inFilter;
        }

        /// <summary>
        /// Computed from Kind on each read and not stored separately.
        /// </summary>
        public string Desc => Log.GetTypeDescription(Kind);

        public Logs.Enum.LogType Kind { get; set; }
        public bool InFilter { get; set; }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Unlike Filter.CompareTo, this has no ignored properties. Kind, InFilter and the
            // computed Desc are all IComparable, so each must CompareTo 0 for the result to be 0.
            if (obj.GetType() == GetType())
            {
                var converter = TypeDescriptor.GetConverter(this);
                foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(GetType()))
                {
                    if (prop.GetValue(this) is IComparable)
                    {
                        if (((IComparable)prop.GetValue(this)).CompareTo(prop.GetValue(obj)) == 0) continue;
                        return -1;
                    }

                    if (prop.GetValue(this) is ICollection)
                    {
                        if (Tools.Compare((ICollection)prop.GetValue(this), (ICollection)prop.GetValue(obj)) == -1) return -1;
                    }

                    if (prop.GetValue(this).ToString() != prop.GetValue(obj).ToString()) return -1;
                }
            }
            else
            {
                return -1;
            }

            return 0;
        }
        #endregion
    }

    [Serializable]
    public class Filters : ItemsConfigurationFromDataBase<Filters, Filter, FilterXml>
    {
        public Filters() { }

        private List<Filter> _filterList;
        /// <summary>
        /// LFilters and Items share one backing list; Items is excluded from XML, so the list is
        /// serialized only once, under LFilters.
        /// </summary>
        public List<Filter> LFilters
        {
            get => _filterList;
            set => _filterList = value;
        }

        [System.Xml.Serialization.XmlIgnore]
        public override List<Filter> Items
        {
            get => _filterList;

            set => _filterList = value;
        }

        public override bool Save(List<Filter> newItems)
        {
            // Removes the Id 0 All filter from the caller's own list before the base save, so the
            // built-in filter is never stored. The passed list is modified in place.
            newItems.RemoveAll(x => x.Id == 0);

            bool result = base.Save(newItems);
            Console.WriteLine("filters saved");
            return result;
        }

        public void Init()
        {
            LogsTools.AddLogToFile("Filters module initiated");
        }

        internal Filter Obtain(long filterId)
        {
            // Id 0 is never stored, so it is answered with a freshly built FilterWithAll. Any
            // other id returns the first stored filter with that Id, or null when none matches.
            if (filterId == 0)
            {
                return Filter.FilterWithAll;
            }
            return Items.FirstOrDefault(x => x.Id == filterId);
        }
    }
}
