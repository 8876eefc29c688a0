/*
 * Group that creates CaltetoHotelSuite children, each parented to this group's Id and given its
 * Owner.
 */
using Calteto.Elements;
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CaltetoHotelSuits : ElementGroup
    {

        #region constructors
        public CaltetoHotelSuits()
        {

        }

        public CaltetoHotelSuits(string name, long parentId, ClientSide.ClientType rootOwner)
            : base(name, parentId)
        {
            Owner = rootOwner;
        }
        #endregion

        #region methods
        public override SystemElem CreateNewElement()
        {

            // The suite constructor reads Door.DBDoor.Description, so the DBDoor held by the new
            // SDoor must be non-null.
            return new CaltetoHotelSuite(new SDoor(), Id, Owner);
        }

        public CaltetoHotelSuite AddSuite(SDoor sDoor)
        {
            return new CaltetoHotelSuite(sDoor, Id, Owner);
        }
        #endregion

    }
}
