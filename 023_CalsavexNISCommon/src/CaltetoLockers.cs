/*
 * Group element that creates CaltetoLocker children. Each child is built with this group's Id as
 * its parent and this group's Owner, so it starts connected and offline.
 */
using Calteto.Elements;
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CaltetoLockers : ElementGroup
    {


        #region constructors
        public CaltetoLockers()
        {

        }

        public CaltetoLockers(string name, long parentId, ClientSide.ClientType rootOwner)
            : base(name, parentId)
        {
            Owner = rootOwner;
        }
        #endregion

        #region methods*
        /// <summary>
        /// A blank element wraps a new, empty CaltetoDBLocker.
        /// </summary>
        public override SystemElem CreateNewElement()
        {
            return CreateLocker(new global::Calteto.CaltetoDB.CaltetoDBLocker());
        }

        /// <summary>
        /// Wraps an existing locker record. It must be non-null, because its Name is read while the
        /// element is built.
        /// </summary>
        public CaltetoLocker AddLocker(global::Calteto.CaltetoDB.CaltetoDBLocker sDBlocker)
        {
            return (CreateLocker(sDBlocker));
        }

        private CaltetoLocker CreateLocker(global::Calteto.CaltetoDB.CaltetoDBLocker sDBlocker)
        {
            return (new CaltetoLocker(sDBlocker, Id, Owner));
        }

        #endregion
    }
}
