using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property For Panels
	/// </summary>
	public class UserPropertyWithPanelId : UserProperty
    {
        #region Properties 
        public Visibility visibility { get; set; }

        #region Panels
        /// <summary>
        /// This Element Has Panels
        /// </summary>
        public List<Panel> Items { get; set; }

        #endregion

        #endregion


        #region Constructor

        #region UserPropertyWithPanelId
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instance">Clear Element</param>
        /// <param name="property">This Property</param>
        /// <param name="panels">Take All Panels</param>
        public UserPropertyWithPanelId(List<VisualElement> instance, PropertyDescriptor property, List<Panel> panels)
            : base(instance, property)
        {
            // The caller's panel list is kept by reference; the list starts collapsed.
            Items = panels;
            visibility = Visibility.Collapsed;
        }
        #endregion

        #endregion


    }
}
