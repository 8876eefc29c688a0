using Calteto.Elements;
using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Group that creates door elements. New doors get this group as parent and take over its
    /// owner.
    /// </summary>
    [Serializable]
    public class CaltetoDoors : ElementGroup
    {


        #region constructors
        public CaltetoDoors()
        {
        }

        public CaltetoDoors(string name, long parentId, ClientSide.ClientType rootOwner)
            : base(name, parentId)
        {
            Owner = rootOwner;
        }
        #endregion

        #region methods
        /// <summary>
        /// A blank element gets an empty SDoor with a fresh CaltetoDBDoor. That keeps Door.DBDoor
        /// non-null for the description and the opening mode.
        /// </summary>
        public override SystemElem CreateNewElement()
        {
            return CreateDoor(new SDoor()
            {
                DBDoor = new global::Calteto.CaltetoDB.CaltetoDBDoor()
            });
        }

        public CaltetoDoor AddDoor(SDoor sDoor)
        {
            return CreateDoor(sDoor);
        }

        private CaltetoDoor CreateDoor(SDoor sDoor)
        {

            return (new CaltetoDoor(sDoor, Id, Owner));
        }

        #endregion
    }
}
