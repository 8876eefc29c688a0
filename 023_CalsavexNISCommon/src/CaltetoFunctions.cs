/*
 * Group element that creates CaltetoFunction children. Each child is built with this group's Id as
 * its parent and this group's Owner.
 */
using Calteto.Elements;
using System;
using Calteto.CaltetoDB;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CaltetoFunctions : ElementGroup
    {


        #region constructors
        public CaltetoFunctions()
        {

        }

        public CaltetoFunctions(string name, long parentId, ClientSide.ClientType rootOwner)
            : base(name, parentId)
        {
            Owner = rootOwner;
        }
        #endregion

        #region methods*
        /// <summary>
        /// A blank element wraps a new, empty CaltetoDBFunction.
        /// </summary>
        public override SystemElem CreateNewElement()
        {
            return CreateFunction(new CaltetoDBFunction());
        }

        /// <summary>
        /// Wraps an existing record. It must be non-null, because its Name is read while the
        /// element is built.
        /// </summary>
        public CaltetoFunction AddFunction(CaltetoDBFunction sDBfunction)
        {
            return (CreateFunction(sDBfunction));
        }

        private CaltetoFunction CreateFunction(CaltetoDBFunction sDBfunction)
        {
            return (new CaltetoFunction(sDBfunction, Id, Owner));
        }

        #endregion
    }
}
