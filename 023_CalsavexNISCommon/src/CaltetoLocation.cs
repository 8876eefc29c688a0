/*
 * Wraps a CaltetoDBLocation record as an element group. Its name follows the record and its only
 * possible state is noLicense. Its single parent is found by ParentId, and location elements are
 * matched by LocationID and refreshed by copying the record.
 */
using Calteto.CaltetoDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CaltetoLocation : ElementGroup
    {
        #region fields

        CaltetoDBLocation location;

        #endregion

        #region constructors
        public CaltetoLocation()
        {

        }

        public CaltetoLocation(string name, long parentId, ClientSide.ClientType rootOwner)
            : base(name, parentId)
        {
            Owner = rootOwner;
        }

        /// <summary>
        /// location must be non-null, since its Name is read before chaining.
        /// </summary>
        public CaltetoLocation(CaltetoDBLocation location, long parentId, ClientSide.ClientType rootOwner)
            : this(location.Name, parentId, rootOwner)
        {
            Location = location;
        }
        #endregion

        #region properties
        public CaltetoDBLocation Location
        {
            get
            {
                return location;
            }
            set
            {

                // The value must not be null, because Name is read from it right after SetProperty
                // stores it.
                SetProperty(ref location, value, "Location");
                Name = location.Name;
            }
        }
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                return new List<State>()
                {
                    State.noLicense
                };
            }
        }
        #endregion

        #region methods

        public override IEnumerable<AppObject> GetParents(IEnumerable<AppObject> elements)
        {
            // Returns a one-item list holding the element whose Id equals ParentId, or holding
            // null when none matches. The list itself is never empty, and zones are not searched.
            return new List<AppObject>() { elements.Where(e => e.Id == ParentId).FirstOrDefault() };
        }


        public override bool IsTheSame(AppObject objectToCompare)
        {
            bool ItIs = false;
            if (objectToCompare is CaltetoLocation objectToCompareCaltetoLocation)
            {
                // Two location elements match when their LocationID values are equal; anything
                // that is not a CaltetoLocation never matches.
                ItIs = Location.LocationID == objectToCompareCaltetoLocation.Location.LocationID;
            }
            return ItIs;
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            // After the base copy, the other element's record is assigned through the setter,
            // which also updates Name.
            if (anotherAppObject is CaltetoLocation objectToCopy)
            {
                Location = objectToCopy.Location;
            }
        }

        #endregion


    }
}
