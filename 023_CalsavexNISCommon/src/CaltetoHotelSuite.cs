/*
 * A hotel suite is a CaltetoDoor whose OpeningMode always reads -1 and discards writes. When a
 * suite is built from an SDoor, the door description is copied into DeviceElementInformation.
 */
using Logs.Enum;
using Calteto.Elements;
using Calteto.Enums;
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CaltetoHotelSuite : CaltetoDoor
    {
        #region constructors
        public CaltetoHotelSuite()
        {
            if (Door != null)
            {
                DeviceElementInformation = Door.DBDoor.Description;
            }
        }

        public CaltetoHotelSuite(SDoor door, long parentId, ClientSide.ClientType rootOwner)
            : base(door.Name, parentId, rootOwner)
        {
            Door = door;
            DeviceElementInformation = Door.DBDoor.Description;
        }
        #endregion

        #region properties

        [XmlIgnore]
        public override int OpeningMode
        {
            get
            {
                return -1;
            }
            // Unlike a hotel room, a suite discards writes here, so DBDoor's opening mode is never
            // changed through this property.
            set
            {

            }
        }
        #endregion



    }
}
