/*
 * Version 1.8.52 panel update that copies each visual element's Transparency value into its
 * Opacity property for every element, buttons included, leaving Transparency as it was.
 */
using Calsavex.NIS.Common;
using System;

namespace Server.Core.ConfigurationUpdater
{
    internal class TransparencyToOpacityUpdaterSecond : PanelsUpdaterBase
    {
        public TransparencyToOpacityUpdaterSecond(string configurationDirectory, string logDirectory) 
            : base(configurationDirectory, logDirectory, new Version(1, 8, 52))
        {
        }

        protected override void ActionOnPanel(Panel panel)
        {
            foreach (var elem in panel.LVisulaElements)
            {
                elem.Opacity = elem.Transparency;
            }
        }
    }
}
