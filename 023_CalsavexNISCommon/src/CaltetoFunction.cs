/*
 * Wraps a CaltetoDBFunction record as an element group. Its name follows the record and its only
 * possible state is noLicense. Function elements are matched to each other by FunctionID and
 * refreshed by copying the record across.
 */
using Calteto.CaltetoDB;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CaltetoFunction : ElementGroup
    {
        #region fields

        CaltetoDBFunction function;

        #endregion

        #region constructors
        public CaltetoFunction()
        {

        }

        public CaltetoFunction(string name, long parentId, ClientSide.ClientType rootOwner)
            : base(name, parentId)
        {
            Owner = rootOwner;
        }

        /// <summary>
        /// function must be non-null, since its Name is read before chaining.
        /// </summary>
        public CaltetoFunction(CaltetoDBFunction function, long parentId, ClientSide.ClientType rootOwner)
            : this(function.Name, parentId, rootOwner)
        {
            Function = function;
        }
        #endregion

        #region properties
        public CaltetoDBFunction Function
        {
            get
            {
                return function;
            }
            set
            {

                // The value must not be null, because Name is read from it right after SetProperty
                // stores it.
                SetProperty(ref function, value, "Function");
                Name = function.Name;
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

        public override bool IsTheSame(AppObject objectToCompare)
        {
            bool ItIs = false;
            if (objectToCompare is CaltetoFunction objectToCompareCaltetoFunction)
            {
                // Two function elements match when their FunctionID values are equal; anything
                // that is not a CaltetoFunction never matches.
                ItIs = Function.FunctionID == objectToCompareCaltetoFunction.Function.FunctionID;
            }
            return ItIs;
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            // After the base copy, the other element's record is assigned through the setter,
            // which also updates Name.
            if (anotherAppObject is CaltetoFunction objectToCopy)
            {
                Function = objectToCopy.Function;
            }
        }

        #endregion


    }
}
