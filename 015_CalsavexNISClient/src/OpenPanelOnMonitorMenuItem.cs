using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// An item of the main menu's panel list: it shows a panel's name and opens that panel on the
    /// menu's monitor.
    /// </summary>
    public class OpenPanelOnMonitorMenuItem : MenuItem
    {
        private readonly int monitorNb;
        private long panelId;

        public OpenPanelOnMonitorMenuItem(int monitorNb)
        {
            this.monitorNb = monitorNb;
        }

        /// <summary>
        /// Points the item at another panel.
        /// </summary>
        public void Update(PanelInfo panelInfo)
        {
            panelId = panelInfo.Id;
            Header = panelInfo.Name;
        }

        protected override void OnClick()
        {
            base.OnClick();
            Visualization.Instance.OpenPanelOnMonitor(panelId, TargetPanelMode.DontChange, monitorNb);
        }
    }
}
