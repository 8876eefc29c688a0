/*
 * Holds the identity of an exit button on a ValbeBex controller: controller id, number, name,
 * element id, plus a Triggered flag. Clone is a shallow memberwise copy. The connection methods
 * throw NotImplementedException, so connection state cannot be tracked through this type.
 */
using System;
using ZENRIREN.Entities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ValbeBexExitButton : IValbeBexElement, ICloneable
    {
        /// <summary>
        /// A plain flag that no shown code in this type sets or reads.
        /// </summary>
        public bool Triggered { get; set; }
        public long ContID { get; set; }
        public int Nb { get; set; }
        public string Name { get; set; }
        public long Id { get; set; }

        public ValbeBexExitButton()
        {
            
        }

        public ValbeBexExitButton(string name, long contId, int nb)
        {
            ContID = contId;
            Name = name;
            Nb = nb;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        #region IAutomaObject Members

        public void SetConnected()
        {
            throw new NotImplementedException();
        }

        public void SetDisconnected()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
