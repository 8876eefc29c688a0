/*
 * Version 1.6.53 panel update that sets Transparency to 1 on every visual element of a panel
 * except buttons. Buttons, including any type derived from ButtonElement, keep the value they
 * already had.
 */
using Calsavex.NIS.Common;
using System;

namespace Server.Core.ConfigurationUpdater
{
    internal class TransparencyToOpacityUpdaterFirst : PanelsUpdaterBase
    {
        public TransparencyToOpacityUpdaterFirst(string configurationDirectory, string logDirectory) 
            : base(configurationDirectory, logDirectory, new Version(1, 6, 53))
        {
        }

        protected override void ActionOnPanel(Panel panel)
        {
            foreach (var elem in panel.LVisulaElements)
            {
                if (elem is ButtonElement)
                {
                    continue;
                }
                elem.Transparency = 1;
            }
        }
    }
}
