/*
 * Version 1.9.39 panel update that numbers panels by setting SortingIndex to 0, 1, 2 and so on, in
 * the order ActionOnPanel is called on this instance.
 */
using Calsavex.NIS.Common;
using System;

namespace Server.Core.ConfigurationUpdater
{
    internal class SortingIndexUpdater : PanelsUpdaterBase
    {
        private int index;

        public SortingIndexUpdater(string configurationDirectory, string logDirectory) 
            : base(configurationDirectory, logDirectory, new Version(1, 9, 39))
        {
        }
        protected override void ActionOnPanel(Panel panel)
        {
            panel.SortingIndex = index;
            index++;
        }
    }
}
