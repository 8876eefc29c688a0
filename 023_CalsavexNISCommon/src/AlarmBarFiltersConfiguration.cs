/*
 * Stores per-user alarm bar filters, each holding a user id and a list of excluded device ids,
 * through the generic ItemsConfigurationFromDataBase base. LAlarmBarFilters and Items read and
 * write the same backing list, so setting either one replaces what the other returns. Items is
 * hidden from XML serialization, so the list is written only under LAlarmBarFilters. Save advances
 * the version under SyncRoot before the base save, and the list overload swaps the new list in and
 * then calls that Save.
 */
using System;
using System.Collections.Generic;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using Utilities;
using LogsTools = Utilities.LogsTools;

namespace Calsavex.NIS.Common
{
    /// <summary>
    ///     dla klienta konstruuje filtr zdarzeń, filtr wyłączonych urządzeń
    /// </summary>
    [Serializable]
    public class AlarmBarFilter : IIdentifiable, IElement, INameable
    {
        public AlarmBarFilter() { }

        public AlarmBarFilter(long userId, List<long> excludedDeviceIds)
        {
            this.userId = userId;
            ExcludedDeviceIds = excludedDeviceIds;
            // Only this constructor assigns an Id; the parameterless one, used when deserializing,
            // leaves Id at 0.
            Id = Kernel.GetNewId(); 
        }

        public List<long> ExcludedDeviceIds { get; set; }
        public long userId { get; set; }
        public long Id { get; set; }
        public string Name { get; set; }
    }

    [Serializable]
    public class AlarmBarFilters : ItemsConfigurationFromDataBase<AlarmBarFilters, AlarmBarFilter, AlarmBarFiltersXml>
    {
        public AlarmBarFilters() { }

        private List<AlarmBarFilter> _alarmBarFilterList;
        
        public List<AlarmBarFilter> LAlarmBarFilters
        {
            get => _alarmBarFilterList;
            set => _alarmBarFilterList = value;
        }

        [System.Xml.Serialization.XmlIgnore]
        public override List<AlarmBarFilter> Items
        {
            get => _alarmBarFilterList;

            set => _alarmBarFilterList = value;
        }
        
        public override bool Save()
        {
            lock (SyncRoot)
            {
                NextVersion();
                return base.Save();
            }
        }

        public override bool Save(List<AlarmBarFilter> lAlarmBarFilters)
        {
            lock (SyncRoot)
            {
                // lock uses Monitor, which the same thread can enter again, so the nested Save()
                // can take SyncRoot a second time without blocking.
                _alarmBarFilterList = lAlarmBarFilters;
                Save();
                return true;
            }
        }

        public void Init()
        {
            LogsTools.AddLogToFile("Alarm Bar Filters module initiated");
        }
    }
}
