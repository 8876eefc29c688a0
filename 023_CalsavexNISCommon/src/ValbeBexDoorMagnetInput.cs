/*
 * Holds the identity of a door-magnet input on a ValbeBex controller: controller id, number, name
 * and element id. Clone is a shallow memberwise copy, which copies every field since all of them
 * are value types or strings. SetConnected and SetDisconnected throw NotImplementedException, so
 * connection state cannot be tracked through this type.
 */
using System;
using ZENRIREN.Entities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ValbeBexDoorMagnetInput : IValbeBexElement, ICloneable
    {
        #region IValbeBexElement Members
        public long ContID { get; set; }
        public int Nb { get; set; }
        public string Name { get; set; }
        public long Id { get; set; }
        #endregion

        public ValbeBexDoorMagnetInput()
        {
        }

        public ValbeBexDoorMagnetInput(string name, long contId, int nb)
        {
            Name = name;
            ContID = contId;
            Nb = nb;
        }

        public override string ToString()
        {
            // Lists and pickers show the input by its name; a null Name yields null.
            return Name;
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
