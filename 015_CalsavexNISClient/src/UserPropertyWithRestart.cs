using Calsavex.NIS.Common;
using System.ComponentModel;
using System.Collections.Generic;
namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property For Restarting Property For This Element.
	/// </summary>
	public class UserPropertyWithRestart : UserProperty
    {
        #region Constructor
        /// <summary>
        /// Constructor For This Property
        /// </summary>
        public UserPropertyWithRestart(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {

        }
        #endregion       
    }
}
