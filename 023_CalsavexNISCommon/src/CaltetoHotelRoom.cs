/*
 * A hotel room is a CaltetoDoor that copies the door description into DeviceElementInformation
 * when built. It reports -1 for OpeningMode and keeps every other door behaviour.
 */
using Logs.Enum;
using Calteto.Elements;
using Calteto.Enums;
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CaltetoHotelRoom : CaltetoDoor
    {


        #region constructors
        public CaltetoHotelRoom()
        {
            if (Door != null)
            {
                DeviceElementInformation = Door.DBDoor.Description;
            }
        }

        /// <summary>
        /// Chains to the name-based door constructor, then sets Door and the description. door and
        /// door.DBDoor must both be non-null.
        /// </summary>
        public CaltetoHotelRoom(SDoor door, long parentId, ClientSide.ClientType rootOwner)
            : base(door.Name, parentId, rootOwner)
        {
            Door = door;
            DeviceElementInformation = Door.DBDoor.Description;
        }
        #endregion

        #region properties

        /// <summary>
        /// Always returns -1 for rooms. The setter is inherited from CaltetoDoor, so a write still
        /// reaches DBDoor.
        /// </summary>
        [XmlIgnore]
        public override int OpeningMode
        {
            get
            {
                return -1;
            }
        }
        #endregion
    }
}
