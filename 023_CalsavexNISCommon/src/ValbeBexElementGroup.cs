/*
 * Element group that records its parent id as ContID and marks itself undeletable; its connect and
 * disconnect handlers do nothing.
 */
using System;
using ZENRIREN.Entities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Group for ValbeBex elements; it cannot be deleted by the user.
    /// </summary>
    [Serializable]
    public class ValbeBexElementGroup : ElementGroup, IValbeBexElement, IUndeletableElement
    {
        #region Constructors
        public ValbeBexElementGroup() : base()
        {
        }

        public ValbeBexElementGroup(string name, long parentId) : base(name, parentId)
        {
            // Only this constructor sets ContID; the parameterless one leaves it 0 unless it is
            // assigned.
            ContID = parentId;
        }

        #endregion

        #region Properties
        public long ContID { get; set; }
        #endregion

        #region IValbeBexElement implementation
        public void SetConnected()
        {
            return;
        }

        public void SetDisconnected()
        {
            return;
        }
        #endregion

    }
}
