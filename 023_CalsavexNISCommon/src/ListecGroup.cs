/*
 * Element group for Listec elements, tagged with a ListecElementType.
 */
using System;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;

namespace Calsavex.NIS.Common
{

    [Serializable]
    public class ListecGroup : ElementGroup, IUndeletableElement
    {
        public ListecElementType GroupType { get; set; }

        public ListecGroup(){}
        public ListecGroup(string name, long parent, ListecElementType type):base(name, parent)
        {
            GroupType = type;
        }

        /// <summary>
        /// Two Listec groups match when their GroupType is equal, whatever their name or parent;
        /// any other object falls back to the base comparison.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            ListecGroup l = objectToCompare as ListecGroup;
            if (l != null)
            {
                return GroupType == l.GroupType;
            }
            return base.IsTheSame(objectToCompare);
        }
    }
}
