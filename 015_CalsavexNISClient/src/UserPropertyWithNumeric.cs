using Calsavex.NIS.Common;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Integer Type
	/// </summary>
	public class UserPropertyWithNumeric : UserProperty
    {
        #region Constructor

        #region UserPropertyWithNumeric
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instance">Clear Element</param>
        /// <param name="property">This Property</param>
        public UserPropertyWithNumeric(List<VisualElement> instance, PropertyDescriptor property)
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
            // Min, Max and Step come from the property's UserPropertyNumeric attribute; the
            // setters discard assignments, so only the attribute sets the range.
            get { return ((UserPropertyNumeric)_property.Attributes[typeof(UserPropertyNumeric)]).Min; }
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
            get { return ((UserPropertyNumeric)_property.Attributes[typeof(UserPropertyNumeric)]).Max; }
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
            get { return ((UserPropertyNumeric)_property.Attributes[typeof(UserPropertyNumeric)]).Step; }
            set
            {
            }
        }
        #endregion
    }
}
