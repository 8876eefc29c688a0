/*
 * Replaces each CurrentEventLogElement and AlarmStackElement on a panel with its own
 * NLogControlElement. The filter or monitor number is carried over, and the list height is derived
 * from the old element's height. The replacement goes through CopyPropFrom and is appended to the
 * panel's element list before the old element is removed. Panels with no visual elements are left
 * untouched.
 */
using Calsavex.NIS.Common;
using System;

namespace Server.Core.ConfigurationUpdater
{
    internal class NLogUpdater : PanelsUpdaterBase
    {
        public NLogUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version(1, 10, 0, 5))
        {
        }
        protected override void ActionOnPanel(Panel panel)
        {
            if (panel.LVisulaElements.Count > 0)
            {
                foreach (var item in panel.GetElementsOfType<CurrentEventLogElement>())
                {
                    // The height is divided by 54 and rounded, so an event log 540 high gets
                    // NLogListHeight 10; alarm stacks use 130 instead, so 1300 also gives 10.
                    NLogControlElement newElement = new NLogControlElement(true)
                    {
                        MyFilter = item.MyFilter,
                        NLogListHeight = Math.Round(item.Height / 54),
                    };
                    panel.LVisulaElements.Add(item.CopyPropFrom(newElement));
                    panel.LVisulaElements.Remove(item);
                }
                foreach (var item in panel.GetElementsOfType<AlarmStackElement>())
                {
                    NLogControlElement newElement = new NLogControlElement(true)
                    {
                        IsAlarmOnly = true,
                        NLogListHeight = Math.Round(item.Height / 130),
                        MonitorNb = item.MonitorNb,
                    };
                    panel.LVisulaElements.Add(item.CopyPropFrom(newElement));
                    panel.LVisulaElements.Remove(item);
                }
            }
        }
    }
}
