using System.Windows;
using System.Collections.Generic;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;
using System.ComponentModel;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Reposition Type.
	/// </summary>
	public class UserPropertyWithReposition : UserProperty
    {
        #region Constructor

        #region UserPropertyWithReposition
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="instance">Clear ELement</param>
        /// <param name="property">This Property</param>
        public UserPropertyWithReposition(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {
            // Both scales start at 10 and can be changed through their setters.
            HorizontalPromileScale = 10;
            VerticalPromileScale = 10;
        }

        #endregion

        #endregion

        #region Properties

        #region Horizontal
        /// <summary>
        /// Sets Or Gets  Horizontal Promile 
        /// </summary>
        public int HorizontalPromileScale { get; set; }

        #endregion 

        #region Vertical
        /// <summary>
        /// Sets Or Gets Vertical Promile 
        /// </summary>
        public int VerticalPromileScale { get; set; }
        #endregion

        #endregion        
    }
}
