using Calsavex.NIS.Common;
using System.ComponentModel;
using System.Collections.Generic;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Boolean Type
	/// </summary>
	public class UserPropertyWithBoolean : UserProperty
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public UserPropertyWithBoolean(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {
           
        }
        #endregion


    }
}
