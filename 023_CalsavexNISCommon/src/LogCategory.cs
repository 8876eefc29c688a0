/*
 * Bindable, serializable log category made of a name, an id and a list of event items that set
 * which log types it covers. XmlInclude lets SystemLogCategory instances serialize inside
 * LogCategory lists. LogCategories calls IfEventExists to find the categories for a log type.
 */
using Seldelor.Utilities.Bindable;
using Logs.Enum;
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude(typeof(SystemLogCategory))]
    public class LogCategory : BindableBase, IComparable, IElement, IIdentifiable
    {
        private string _name;

        #region Properties

        public long Id { get; set; }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        #endregion

        public LogCategory(string name, long id) : this()
        {
            Name = name;
            Id = id;
        }

        /// <summary>
        /// Takes a new id from Kernel.GetNewId, while the other constructor uses the id it is
        /// given. Both chain to the parameterless constructor, so Events holds a list right after
        /// construction.
        /// </summary>
        public LogCategory(string name) : this()
        {
            Name = name;
            Id = Kernel.GetNewId();
        }

        /// <summary>
        /// Returns a new list holding the Events items, so callers can change it without touching
        /// Events. Being virtual, a subclass may return a different set.
        /// </summary>
        [XmlIgnore]
        public virtual List<LogCategoryEventItem> AllEvents
        {
            get
            {
                List<LogCategoryEventItem> result = new List<LogCategoryEventItem>();                
                result.AddRange(Events);                
                return result;
            }
        }

        /// <summary>
        /// Collects the Kind of every event and checks membership. Example: events of kinds A and B
        /// give true for A and false for C.
        /// </summary>
        public bool IfEventExists(LogType l)
        {            
            bool result = false;

            if (AllEvents != null)
            {
                List<LogType> events = AllEvents.Select(x => x.Kind).ToList();
                if (events != null)
                {
                    result = events.Contains(l);
                }
            }

            return result;
        }
       
        public LogCategory() :base()
        {
            Events = new List<LogCategoryEventItem>();
        }

        public List<LogCategoryEventItem> Events { get; set; }



        public override string ToString()
        {
            if (Name != null)
                return Name;
            return "";
        }
        public bool isSystemCategory()
        {
            return this is SystemLogCategory;
        }

        public int CompareTo(object obj)
        {
            return Tools.CompareTo(this, obj);
        }
    }
}
