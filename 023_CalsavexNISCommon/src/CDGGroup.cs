/*
 * A serializable group of elements that share one CDGElemType; two groups are the same when their
 * types match, whatever their names are.
 */
using Calsavex.NIS.Common.CDG;
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CDGGroup : ElementGroup, IUndeletableElement
    {
        public CDGElemType GroupType { get; set; }

        public CDGGroup(): base()
        {
         
        }

        public CDGGroup(string name, long parent,CDGElemType groupType) : base(name, parent)
        {
            GroupType = groupType;
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            var group = objectToCompare as CDGGroup;
            if(group != null)
            {
                return group.GroupType == GroupType;
            }

            return base.IsTheSame(objectToCompare);
        }


    }
}
