/*
 * Describes opening a panel on a given monitor, optionally centered on a navigation point and
 * zoomed. It turns missing optional values into defaults and builds a display string from the
 * panel's current state.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class OpenPanelReaction : ApplicationReaction
    {
        public long PanelId { get; set; }
        public long? NavigationPointId { get; set; }
        public double? Zoom { get; set; }
        public int MonitorNb { get; set; }

        public OpenPanelReaction() { }

        /// <summary>
        /// Returns -1 when no navigation point is chosen.
        /// </summary>
        public long VisualElementId
        {
            get
            {
                if (NavigationPointId.HasValue) return NavigationPointId.Value;
                return -1;
            }
        }

        /// <summary>
        /// Zoom is stored as a percentage, so 150 gives 1.5. Null gives 1.
        /// </summary>
        public double ZoomValue
        {
            get
            {
                if (Zoom.HasValue)
                    return Zoom.Value / 100;
                return 1;
            }
        }

        protected override string Details
        {
            get
            {
                // Empty when UserPanels has no panel with PanelId.
                var details = "";
                var panel = UserPanels.Instance.GetUpdatedPanel(PanelId);
                if (panel != null)
                {
                    var zoom = ZoomValue * 100;
                    // Uses the translated "Center" label when NavigationPointId is null or no
                    // NavigationPointElement on the panel has that id. Example: panel "Hall", no
                    // point and Zoom 150 gives "(Hall | Center | 150%)".
                    var point = panel.GetElementsOfType<NavigationPointElement>().FirstOrDefault(x => x.Id == NavigationPointId);
                    if (point != null)
                        details = string.Format("({0} | {1} | {2}%)", panel.Name, point.Name, zoom);
                    else
                        details = string.Format("({0} | {1} | {2}%)", panel.Name, Translation.dictionary.Instance["Center"], zoom);
                }
                return details;
            }
        }
    }
}
