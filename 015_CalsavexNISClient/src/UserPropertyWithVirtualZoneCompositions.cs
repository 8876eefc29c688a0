/*
 * Holds the virtual zone compositions offered for a property and can open their configuration
 * window. The list comes from the caller and is stored as given.
 * OpenConfigurationWindowForVirtualZone hosts a new VirtualZoneCompositionConfig control in a
 * window and shows it through Show.DialogWindow.
 */
using System.Windows;
using System.Collections.Generic;
using Calsavex.NIS.Client;
using Calsavex.NIS.Client.Configuration;
using Calsavex.NIS.Common;
using System.ComponentModel;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property For VirtualZoneCompositions.
	/// </summary>
	public class UserPropertyWithVirtualZoneCompositions : UserProperty
    {
        #region Properties 

        #region VirtualZoneCompositions
        /// <summary>
        /// This Element Has VirtualZoneCompositions.
        /// </summary>
        public List<VirtualZoneComposition> Items { get; set; }

        #endregion

        #endregion


        #region Constructor

        #region UserPropertyWithVirtualZoneCompositions
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instance">Clear Element</param>
        /// <param name="property">This Property</param>
        /// <param name="virtualZoneComposition">Take All Virtual Zone Compositions</param>
        public UserPropertyWithVirtualZoneCompositions(List<VisualElement> instance, PropertyDescriptor property, List<VirtualZoneComposition> virtualZoneComposition)
            : base(instance, property)
        {
            // Stored by reference, so later changes to the caller's list are seen through Items.
            Items = virtualZoneComposition;
        }
        #endregion

        #endregion

        public void OpenConfigurationWindowForVirtualZone()
        {
            // A new configuration control is created on each call, so it does not keep state from
            // an earlier opening.
            WindowToDisplayControls window = new WindowToDisplayControls(new VirtualZoneCompositionConfig());
            // Topmost keeps the configuration window above other application windows while it is
            // shown.
            window.Topmost = true;
            Show.DialogWindow(window);
        }
    }
}
