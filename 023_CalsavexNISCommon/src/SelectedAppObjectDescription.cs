/*
 * Holds a selection flag and a list of app objects, and compares only for equality. CompareTo
 * returns 0 when the other object has the same flag and the same object Ids in the same order. It
 * returns -1 in every other case, including null or another type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SelectedAppObjectDescription:IComparable
    {
        public bool IsSelected { get; set; }

        public List<AppObject> SelectedAppObjects { get; set; }

        public SelectedAppObjectDescription()
        {
            SelectedAppObjects = new List<AppObject>();
        }

        public int CompareTo(object another)
        {
            if (another is SelectedAppObjectDescription)
            {
                var anotherSelectedAppObjectDescription = another as SelectedAppObjectDescription;
                if (IsSelected == anotherSelectedAppObjectDescription.IsSelected)
                {
                   var selectedIds = SelectedAppObjects.Select(x => x.Id);
                   var anothersSelectedIds = anotherSelectedAppObjectDescription.SelectedAppObjects.Select(x => x.Id);
                   // Order matters: Ids [1,2] against [2,1] gives -1.
                   if (selectedIds != null && selectedIds.SequenceEqual(anothersSelectedIds))
                       return 0;
                }
            }
            // Never returns a positive value, so the result does not define a sort order.
            return -1;
        }
    }
}
