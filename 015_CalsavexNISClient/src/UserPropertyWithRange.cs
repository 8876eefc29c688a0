using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System.Collections.Generic;
using System.ComponentModel;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Double Type
	/// </summary>
	public class UserPropertyWithRange : UserProperty
    {
        #region Constructor

        #region UserPropertyWithRange
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instance">Clear Element</param>
        /// <param name="property">This Property</param>
        public UserPropertyWithRange(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {
            
        }
        #endregion

        #endregion

        #region Min value
        /// <summary>
        /// Gets minimum value
        /// </summary>
        public double Min
        {
            // Min, Max and Step come from the property's UserPropertyRange attribute; the setters
            // discard assignments.
            get { return ((UserPropertyRange)_property.Attributes[typeof(UserPropertyRange)]).Min; }
            set
            {
            }
        }
        #endregion

        #region Max value
        /// <summary>
        /// Gets maximum value
        /// </summary>
        public double Max
        {
            get { return ((UserPropertyRange)_property.Attributes[typeof(UserPropertyRange)]).Max; }
            set
            {
            }
        }
        #endregion

        #region Step value
        /// <summary>
        /// Gets step value
        /// </summary>
        public double Step
        {
            // Increment comes from the same attribute; an assignment here has no effect.
            get { return ((UserPropertyRange)_property.Attributes[typeof(UserPropertyRange)]).Step; }
            set
            {
            }
        }

        #endregion

    }
}
