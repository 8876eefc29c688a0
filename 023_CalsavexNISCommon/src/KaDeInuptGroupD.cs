/*
 * Groups KaDe inputs under a KaDeControlerD, whose Id is kept in ContID as the logical parent.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeInuptGroupD : SystemElem,  ILogicalChild
    {
        public long ContID { get; set; }
          
        public KaDeInuptGroupD() { }

        public KaDeInuptGroupD(string name, long parentID,long contId, int detectorNb)
            : base(name,parentID)
        {
           this.ContID = contId;
        }

        /// <summary>
        /// Reads and writes ContID directly, so setting either one changes the other, and
        /// ILogicalChild users see the controller link.
        /// </summary>
        public long LogicalParentID
        {
            get
            {
                return this.ContID;
            }
            set
            {
                this.ContID = value;
            }
        }

        public Type TypeofParent
        {
            get { return typeof(KaDeControlerD); }
        }
    }
}
