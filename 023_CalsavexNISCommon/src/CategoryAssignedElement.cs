/*
 * Serializable pairing of an element id with a log type; ordering is handed to the shared
 * Tools.CompareTo helper.
 */
using Logs.Enum;
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CategoryAssignedElement : IComparable
    {
        public long ElementId { get; set; }
        public LogType Log { get; set; }

        public CategoryAssignedElement() { }

        public CategoryAssignedElement(long elem, LogType l) : this()
        {
            ElementId = elem;
            Log = l;
        }

        public int CompareTo(object obj)
        {
            return Tools.CompareTo(this, obj);
        }
    }
}
