/*
 * Version 1.9.42 panel update that gives each visual element still holding id 0 a fresh id from
 * Kernel.GetNewId. Elements that already have a nonzero id keep it.
 */
using Calsavex.NIS.Common;
using System;

namespace Server.Core.ConfigurationUpdater
{
    internal class VisualElementsIdUpdater : PanelsUpdaterBase
    {
        public VisualElementsIdUpdater(string configurationDirectory, string logDirectory) 
            : base(configurationDirectory, logDirectory, new Version(1, 9, 42))
        {
        }

        protected override void ActionOnPanel(Panel panel)
        {
            foreach (var elem in panel.LVisulaElements)
            {
                if (elem.Id == 0)
                {
                    elem.Id = Kernel.GetNewId();
                }
            }
        }
    }
}
