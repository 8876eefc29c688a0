/*
 * Keeps the configured list of log categories, loaded from and saved to the database through the
 * generic ItemsConfigurationFromDataBase base. It seeds the list with one built-in system category
 * for each SystemCategoryType value. The built-in set is built once, on first access, with fixed
 * ids and translated names. InitSystemCategories either saves that set as a new configuration or
 * merges any missing ones into a stored configuration. Save drops items whose id is 0, so a system
 * type with no mapped id never reaches storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logs;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Essential.Logs.Categories;
using Calsavex.NIS.Common.Essential;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// contains events per enumType
    /// </summary>
    public class LogCategories : ItemsConfigurationFromDataBase<LogCategories, LogCategory, LogCategoriesXml>
    {
        /// <summary>
        /// Fixed ids assigned to system categories in GetSystemCategoryId; any type not mapped
        /// there gets 0.
        /// </summary>
        public const int AlarmsCategoryId = 1;
        public const int ViolationsCategoryId = 2;
        public const int SabotagesCategoryId = 3;
        public const int DamagesCategoryId = 4;
        public const int CommandCategoryId = 5;
        public const int ErrorsCategoryId = 6;
        public const int VirtualZonesCategoryId = 7;
        public const int ApplicationCategoryId = 8;
        public const int DevicesCategoryId = 9;
        public const int ServiceCategoryId = 10;
        public const int VideoCategoryId = 11;
        public const int AccessControlCategoryId = 12;
        public const int ReadDataCategoryId = 13;
        public const int ZonesCategoryId = 14;
        public const int OtherCategoryId = 15;
        public const int UsersCategoryId = 16;
      
        /// <summary>
        /// Excluded from XML serialization; the base class reaches the list through Items, while
        /// the same list is exposed publicly as LCategories.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public override List<LogCategory> Items
        {
            get { return LCategories; }
            set { LCategories = value; }
        }

        List<LogCategory> categories = new List<LogCategory>();
        public List<LogCategory> LCategories
        {
            get { return categories; }
            set { categories = value; }
        }
        /// <summary>
        /// Cache filled by SystemCategories on first access. The same instances are later added to
        /// LCategories, so both lists share them.
        /// </summary>
        private List<LogCategory> sysCategories = new List<LogCategory>();
        #region Initialization


        /// <summary>
        /// System events are initialised first. A load that finds no stored configuration means a
        /// first run, so the built-in categories are added and saved. Otherwise Init adds them only
        /// if the list holds none, and UpdateSystemCategories appends any built-in category not yet
        /// stored.
        /// </summary>
        public void InitSystemCategories()
        {
            SystemCategoryEventsDictionary.Instance.InitAllSystemEvents();
            LogCategories test = Loader.Load<LogCategories>(null);
            if (test == null)
            {
                this.Init();
                this.Save();

            }
            else
            {
                this.Init();
                this.UpdateSystemCategories();
            }
        }


        /// <summary>
        /// Removes every category with id 0 from the list itself before saving, so those categories
        /// are also gone from memory afterwards.
        /// </summary>
        public override bool Save()
        {
            LCategories.RemoveAll(x => x.Id == 0);
            return base.Save();
        }

        /// <summary>
        /// returns all categories from user categories and created system categories 
        /// </summary>
        /// <param name="withAll"></param>
        /// <returns></returns>
        public List<LogCategory> GetAllCategories(bool withAll = false)
        {
            return LCategories;
        }

        // for new system categories
        public void UpdateSystemCategories()
        {
            // The comparer decides which built-in categories count as already present. Only
            // SystemLogCategory items are appended, and the list is saved only when at least one
            // was added.
            List<SystemLogCategory> existing = LCategories.OfType<SystemLogCategory>().ToList();
            List<LogCategory> shouldAdd = SystemCategories.Except(existing, new LogCategoryComparer()).ToList();
            if (shouldAdd != null)
            {
                bool toSave = false;
                foreach (LogCategory item in shouldAdd)
                {
                    SystemLogCategory ss = item as SystemLogCategory;
                    if(ss != null)
                    {
                        LCategories.Add(ss);
                        toSave = true;
                    }
                }
                if (toSave) this.Save();
            }
        }

        /// <summary>
        /// Removes id-0 items from the caller's own list, not from a copy, before passing it to the
        /// base save.
        /// </summary>
        public override bool Save(List<LogCategory> newItems)
        {
            newItems.RemoveAll(x => x.Id == 0);
            return base.Save(newItems);
        }

        /// <summary>
        /// adds new categories if is not yet userd/configurated
        /// </summary>
        public void Init()
        {
            // Adds the whole built-in set only when no system category is present; a partly stored
            // set is left to UpdateSystemCategories.
            if (!LCategories.Any(x => x is SystemLogCategory))
            {
                LCategories.AddRange(SystemCategories);
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public List<LogCategory> SystemCategories 
        {
            get 
            {
                // Filled only while empty, so the enum is walked once per instance. Each value
                // yields one category with its mapped id and translated name.
                if (sysCategories.Count == 0)
                {
                    foreach (Logs.Enum.SystemCategoryType type in Enum.GetValues(typeof(Logs.Enum.SystemCategoryType)))
                    {
                        sysCategories.Add(AddSystemCategory(type));
                    }
                }
                return sysCategories;
            }
        }
        /// <summary>
        /// Plain lookup from system type to the fixed id constants. Example: OperationsCategory
        /// maps to CommandCategoryId (5) and OperatorCategory to UsersCategoryId (16). Unlisted
        /// types return 0, and Save later drops such categories.
        /// </summary>
        private long GetSystemCategoryId(SystemCategoryType type)
        {
            long Id = 0;

            if (type == Logs.Enum.SystemCategoryType.AlarmsCategory)
                Id = AlarmsCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.OtherCategory)
                Id = OtherCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.ViolationsCategory)
                Id = ViolationsCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.SabotagesCategory)
                Id = SabotagesCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.DamagesCategory)
                Id = DamagesCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.OperationsCategory)
                Id = CommandCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.ErrorsCategory)
                Id = ErrorsCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.OperatorCategory)
                Id = UsersCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.VirtualZonesCategory)
                Id = VirtualZonesCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.ApplicationCategory)
                Id = ApplicationCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.DevicesCategory)
                Id = DevicesCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.ServiceCategory)
                Id = ServiceCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.VideoCategory)
                Id = VideoCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.AccessControllCategory)
                Id = AccessControlCategoryId;
            else if (type == Logs.Enum.SystemCategoryType.ZonesCategory)
                Id = ZonesCategoryId;
          
            return Id;
        }

        /// <summary>
        /// Starts from the enum name and replaces it with the translation of a fixed key for each
        /// known type, so an unlisted type shows its raw enum name. AccessControllCategory uses the
        /// key UsersAndCards.
        /// </summary>
        public string GetSystemCategoryName(SystemCategoryType t)
        {
            string name = t.ToString();

            if (t == Logs.Enum.SystemCategoryType.AlarmsCategory)
                name = Translation.dictionary.Instance["Alarms"];
            else if (t == Logs.Enum.SystemCategoryType.ViolationsCategory)
                name = Translation.dictionary.Instance["Violations"];
            else if (t == Logs.Enum.SystemCategoryType.SabotagesCategory)
                name = Translation.dictionary.Instance["Sabotages"];
            else if (t == Logs.Enum.SystemCategoryType.DamagesCategory)
                name = Translation.dictionary.Instance["Damages"];
            else if (t == Logs.Enum.SystemCategoryType.OperationsCategory)
                name = Translation.dictionary.Instance["Operations"];
            else if (t == Logs.Enum.SystemCategoryType.ErrorsCategory)
                name = Translation.dictionary.Instance["Errors"];
            else if (t == Logs.Enum.SystemCategoryType.OperatorCategory)
                name = Translation.dictionary.Instance["Operators"];
            else if (t == Logs.Enum.SystemCategoryType.VirtualZonesCategory)
                name = Translation.dictionary.Instance["Virtual zones"];
            else if (t == Logs.Enum.SystemCategoryType.ApplicationCategory)
                name = Translation.dictionary.Instance["Application"];
            else if (t == Logs.Enum.SystemCategoryType.DevicesCategory)
                name = Translation.dictionary.Instance["Devices"];
            else if (t == Logs.Enum.SystemCategoryType.ServiceCategory)
                name = Translation.dictionary.Instance["Service"];
            else if (t == Logs.Enum.SystemCategoryType.VideoCategory)
                name = Translation.dictionary.Instance["Video"];
            else if (t == Logs.Enum.SystemCategoryType.AccessControllCategory)
                name = Translation.dictionary.Instance["UsersAndCards"];
            else if (t == Logs.Enum.SystemCategoryType.ZonesCategory)
                name = Translation.dictionary.Instance["Zones"];
            else if (t == Logs.Enum.SystemCategoryType.OtherCategory)
                name = Translation.dictionary.Instance["Other"];           
           
            return name;
        }

        private SystemLogCategory AddSystemCategory(SystemCategoryType type) 
        {
            return new SystemLogCategory(type, this.GetSystemCategoryName(type), GetSystemCategoryId(type));
        }

        /// <summary>
        /// An empty list is first seeded with the built-in categories, in memory only and without
        /// saving. Then every category whose events include the given log type is returned, so one
        /// log type can fall into several categories.
        /// </summary>
        public List<LogCategory> GetCategoriesByLogType(LogType l)
        {
            List<LogCategory> result = new List<LogCategory>();
            if(!LCategories.Any())
            {
                LCategories.AddRange(SystemCategories);
            }
            result = LCategories.Where(x => x.IfEventExists(l)).ToList();
            return result;

        }
        /// <summary>
        /// returns category by Id from categories list
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public LogCategory GetCategoryById(long id)
        {
            // Returns the first category with that id, or null when none matches.
            return LCategories.Where(x => x.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Wraps each log type in an event item, keeping input order; a null list gives an empty
        /// list rather than null.
        /// </summary>
        public List<LogCategoryEventItem> GetEvents(List<LogType> logs)
        {
            List<LogCategoryEventItem> result;
            if (logs == null)
                result = new List<LogCategoryEventItem>();
            else
                result = logs.Select(x => new LogCategoryEventItem(x)).ToList();

            return result;
        }
        #endregion
        #region Settings
        protected override void OnInstanceCreated(bool isDefault)
        {
            base.OnInstanceCreated(isDefault);
        }
        #endregion
    }
}
