using System.Windows;
using System.Collections.Generic;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;
using System.ComponentModel;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Utilities;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property For Changing Font.
	/// </summary>
	public class UserPropertyWithFont : UserProperty
    { 
        #region Constructor

        #region UserPropertyWithFont
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="instance">Clear ELement</param>
        /// <param name="property">This Property</param>
        public UserPropertyWithFont(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {

        }

        #endregion

        #endregion
    }
}
