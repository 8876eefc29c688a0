/*
 * Clears several per-element properties on every visual element of a panel and removes duplicate
 * entries from a Galaxy's UserMask. The type checks are separate ifs rather than else-ifs. As a
 * result, an element that matches several of them, such as a DeviceElement that also implements
 * IReaders, has each matching property cleared.
 */
using System;
using System.Linq;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    internal class PanelsCleanerUpdater : PanelsUpdaterBase
    {
        public PanelsCleanerUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version(1, 10, 34, 10))
        {

        }
        protected override void ActionOnPanel(Panel panel)
        {
            foreach (var element in panel.LVisulaElements)
            {
                if (element is NLogControlElement)
                    (element as NLogControlElement).MyFilter = null;
                if (element is SynopticTableElement)
                    (element as SynopticTableElement).SelectedObjectDescripion = null;
                if (element is DisplayElement)
                    (element as DisplayElement)._streamsIds = null;
                if (element is IReaders)
                    (element as IReaders).LReaders = null;
                if (element is DeviceElement)
                    (element as DeviceElement).LOrders = null;
                if (element is CentralElement)
                {
                    var centralElement = element as CentralElement;
                    if (centralElement._AppObject is Galaxy)
                    {
                        Galaxy galaxy = centralElement._AppObject as Galaxy;
                        if (galaxy.UserMask != null)
                            galaxy.UserMask = galaxy.UserMask.Distinct().ToList();
                    }
                }
            }
        }
    }
}
