/*
 * Offers the DisplayElement controls on the panel of the first selected element as choices for a
 * property. The list is built once, when the object is constructed.
 */
using System.Windows;
using System.Collections.Generic;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;
using System.ComponentModel;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Utilities;
using Calsavex.NIS.Common.QUASARENControls;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Display Element
	/// </summary>
	public class UserPropertyWithVideo : UserProperty
    {
        public Visibility visibility { get; set; }
        public List<DisplayElement> Items { get; set; }

        #region Constructor

        #region UserPropertyWithVideo
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="property"></param>
        public UserPropertyWithVideo(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {
            // The constructor needs at least one selected element, and only that element's
            // ParentShownPanel is searched for DisplayElement instances.
            Items = _instance[0].ParentShownPanel.GetElementsOfType<DisplayElement>();
            visibility = Visibility.Collapsed;
        }

        #endregion
        #endregion

       
    }
}
