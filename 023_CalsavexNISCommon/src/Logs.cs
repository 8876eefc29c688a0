/*
 * Defines LogCategoryEventItem, a serializable wrapper around one LogType whose description comes
 * from Log.GetTypeDescription. Also defines SystemLogCategory, a LogCategory tagged with a
 * SystemCategoryType. A system category's AllEvents combines its own Events with the fixed events
 * that SystemCategoryEventsDictionary holds for its type. Those fixed events are kept out of XML.
 */
using Kantech.SmartLinkSDK;
using Logs.Enum;
using Calsavex.NIS.Common.Essential.Logs.Categories;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Dynamic;
using System.Windows;
using System.Xml.Serialization;
using Timer = System.Timers.Timer;

namespace Calsavex.NIS.Common
{
    #region LogCategoryEventItem

    [Serializable]   
    public class LogCategoryEventItem : IComparable
    {
        public LogCategoryEventItem() { }
        public LogCategoryEventItem(LogType kind)
        {
            Kind = kind;
        }
        public string Desc { get { return Log.GetTypeDescription(Kind); } }
        public LogType Kind { get; set; }

        /// <summary>
        /// Acts as an equality test, not an ordering. It returns 0 when obj has the same runtime
        /// type and every public property matches, otherwise -1, and never a positive value. A null
        /// obj throws at GetType.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj.GetType() == GetType())
            {
                TypeConverter converter = TypeDescriptor.GetConverter(this);
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(GetType()))
                {
                    if (property.GetValue(this) is IComparable)
                    {
                        // A comparable property that matches skips to the next property, and one
                        // that differs returns -1 at once. The collection and ToString checks
                        // therefore run only for values that are not IComparable.
                        if (((IComparable)property.GetValue(this)).CompareTo(property.GetValue(obj)) == 0)
                            continue;
                        return -1;
                    }
                    if (property.GetValue(this) is ICollection && Tools.Compare((ICollection)property.GetValue(this), (ICollection)property.GetValue(obj)) == -1)
                        return -1;

                    if (property.GetValue(this).ToString() != property.GetValue(obj).ToString())
                        return -1;
                }
            }
            else return -1;

            return 0;
        }
    }

    #endregion LogCategoryEventItem

    #region SystemLogCategory

    [Serializable]   
    public class SystemLogCategory : LogCategory
    {
        public SystemCategoryType CategoryType { get; set; }

        public SystemLogCategory() { }
        public SystemLogCategory(SystemCategoryType catType, string name, long id)
            : base(name, id)
        {
            CategoryType = catType;
        }

        /// <summary>
        /// Builds a new list on each read, with the category's own Events first and then the base
        /// system events. Additions to the returned list are not kept anywhere.
        /// </summary>
        [XmlIgnore]
        public override List<LogCategoryEventItem> AllEvents
        {
            get
            {
                List<LogCategoryEventItem> res = new List<LogCategoryEventItem>();
                res.AddRange(Events);
                res.AddRange(BaseSystemEvents);
                return res;
            }
        }

        [XmlIgnore]
        public List<LogCategoryEventItem> BaseSystemEvents
        {
            get
            {
                // Fetched again from the dictionary singleton by CategoryType on every read, so a
                // changed CategoryType changes the result.
                return SystemCategoryEventsDictionary.Instance.GetValues(CategoryType);
            }
        }

    }

    #endregion SystemLogCategory
}
