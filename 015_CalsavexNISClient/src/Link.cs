/*
 * Static helpers that attach a configuration control to its menu and open its tab, or show a
 * control in a modal window.
 */
using Calsavex.NIS.Client.Configuration;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.QUASAREN2_Controls;
using Calsavex.NIS.Common;
using System.Windows;

namespace Calsavex.NIS.Client
{
    internal sealed class Link
    {
        internal static void LinkToTab(ConfigurationMenu menu ,CfgControl control)
        {
            // The menu is assigned before the tab link, which uses the control's own runtime type.
            control.ConfigurationMenuParent = menu;
            control.LinkToTab(control.GetType());
            return;
        }

        internal static void LinkToTab(ConfigurationMenu menu, CfgControl control,object selectedIndex)
        {
            control.ConfigurationMenuParent = menu;
            // Passes selectedIndex through unchanged.
            control.LinkToTab(control.GetType(), selectedIndex);
            return;
        }
    }

    internal sealed class Show
    {
        internal static void ControlInWindow(CfgControl control) 
        {
            DialogWindow(new WindowToDisplayControls(control));
            return; 
        }
        internal static void DialogWindow(Window windowToOpen) 
        {
            // Position is set before ShowDialog, which blocks until the window closes.
            windowToOpen.SetStartUpWindowPosition();
            windowToOpen.ShowDialog();
            return;
        }
    }
}
