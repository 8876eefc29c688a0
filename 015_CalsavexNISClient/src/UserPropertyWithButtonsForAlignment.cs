using Calsavex.NIS.Common;
using System.ComponentModel;
using System.Collections.Generic;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Alignment Buttons.
	/// </summary>
	public class UserPropertyWithButtonsForAlignment : UserProperty
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public UserPropertyWithButtonsForAlignment(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {

        }
        #endregion
    }
}
