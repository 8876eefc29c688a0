/*
 * Group that creates CaltetoHotelRoom children, each parented to this group's Id and given its
 * Owner.
 */
using Calteto.Elements;
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CaltetoHotelRooms : ElementGroup
    {
        #region constructors
        public CaltetoHotelRooms()
        {
        }

        public CaltetoHotelRooms(string name, long parentId, ClientSide.ClientType rootOwner)
            : base(name, parentId)
        {
            Owner = rootOwner;
        }
        #endregion

        #region methods
        public override SystemElem CreateNewElement()
        {
            // The room constructor reads Door.DBDoor.Description, so the DBDoor held by the new
            // SDoor must be non-null.
            return new CaltetoHotelRoom(new SDoor(), Id, Owner);
        }

        public CaltetoHotelRoom AddRoom(SDoor sDoor)
        {
            return new CaltetoHotelRoom(sDoor, Id, Owner);
        }

        #endregion
    }
}
