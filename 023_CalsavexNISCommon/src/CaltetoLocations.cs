/*
 * Group element that creates CaltetoLocation children. Each child is built with this group's Id as
 * its parent and this group's Owner.
 */
using Calteto.Elements;
using System;
using Calteto.CaltetoDB;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CaltetoLocations : ElementGroup
    {


        #region constructors
        public CaltetoLocations()
        {

        }

        public CaltetoLocations(string name, long parentId, ClientSide.ClientType rootOwner)
            : base(name, parentId)
        {
            Owner = rootOwner;
        }
        #endregion

        #region methods*
        /// <summary>
        /// A blank element wraps a new, empty CaltetoDBLocation.
        /// </summary>
        public override SystemElem CreateNewElement()
        {
            return CreateLocation(new CaltetoDBLocation());
        }

        /// <summary>
        /// Wraps an existing record. It must be non-null, because its Name is read while the
        /// element is built.
        /// </summary>
        public CaltetoLocation AddLocation(CaltetoDBLocation sDBlocation)
        {
            return (CreateLocation(sDBlocation));
        }

        private CaltetoLocation CreateLocation(CaltetoDBLocation sDBlocation)
        {
            return (new CaltetoLocation(sDBlocation, Id, Owner));
        }

        #endregion
    }
}
