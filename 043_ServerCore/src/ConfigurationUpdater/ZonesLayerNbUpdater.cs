/*
 * Sets LayerNb to -1 on every ZoneElement or VirtualZone on a panel, leaving all other elements
 * unchanged.
 */
using System;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    /// <summary>
    /// Zonom LayerNb zostaje wstawiona wartość -1.
    /// </summary>
    internal class ZonesLayerNbUpdater : PanelsUpdaterBase
    {
        public ZonesLayerNbUpdater(string configurationDirectory, string logDirectory)
            : base(configurationDirectory, logDirectory, new Version(1, 12, 0, 10))
        {
        }
        protected override void ActionOnPanel(Panel panel)
        {
            foreach (var element in panel.LVisulaElements)
            {
                // Any element of either type is overwritten, whatever its current LayerNb.
                if (element is ZoneElement || element is VirtualZone)
                {
                    element.LayerNb = -1;
                }
            }

        }
    }
}
