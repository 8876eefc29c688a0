/*
 * Version 1.9.18 update that fills in a one-based monitor number on panel elements, trigger
 * reactions and virtual zone compositions, derived from the window number of the panel each one
 * refers to. The panels are loaded once and shared by the three steps. The steps run in order and
 * stop at the first failed save, and files saved by earlier steps stay written. When no panel can
 * be found, the monitor number is 1.
 */
using Calsavex.NIS.Common;
using System;
using System.Linq;

namespace Server.Core.ConfigurationUpdater
{
    internal class MonitorNbUpdater : ConfigurationUpdaterBase
    {
        public MonitorNbUpdater(string configurationDirectory, string logDirectory) 
            : base(configurationDirectory, logDirectory, new Version(1, 9, 18))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            // Panels may be null here; each step copes with that, and the monitor lookups fall
            // back to 1.
            var panels = Load<Panels>();
            if(!UpdateLinksAndAlarmStacks(panels))
            {
                Log("Saving Panels FAILED");
                return false;
            }
            if (!UpdateReactions(panels))
            {
                Log("Saving ActionTriggers FAILED");
                return false;
            }
            if (!UpdateVirtualZoneCompositions(panels))
            {
                Log("Saving VirtualZoneCompositions FAILED");
                return false;
            }
            return true;
        }

        private bool UpdateLinksAndAlarmStacks(Panels panels)
        {
            if (panels != null && panels.LPanels != null)
            {
                foreach (var panel in panels.LPanels)
                {
                    // Alarm buttons take the monitor of the panel they point to through PanelId,
                    // not of the panel that holds them.
                    foreach (var alarmButton in panel.LVisulaElements.OfType<AlarmButtonElement>())
                    {
                        alarmButton.MonitorNb = GetMonitorNb(panels, alarmButton.PanelId);
                    }
                    foreach (var alarmScreen in panel.LVisulaElements.OfType<AlarmStackElement>())
                    {
                        // Every alarm stack is put on the first monitor.
                        alarmScreen.MonitorNb = 1;
                    }
                }
                // Panels are saved only when they were loaded; otherwise this step succeeds
                // without writing anything.
                return panels.Save(ConfigurationDirectory);
            }
            return true;
        }

        private bool UpdateReactions(Panels panels)
        {
            var triggers = Load<ActionTriggers>();
            if (triggers != null && triggers.TriggerList != null)
            {
                foreach (var trigger in triggers.TriggerList)
                {
                    if (trigger.Commands != null)
                    {
                        // Open-panel reactions use the monitor of their target panel.
                        foreach (var openPanel in trigger.Commands.OfType<OpenPanelReaction>())
                        {
                            openPanel.MonitorNb = GetMonitorNb(panels, openPanel.PanelId);
                        }
                        foreach (var showVideoOnCamera in trigger.Commands.OfType<ShowVideoOnCameraDisplayReaction>())
                        {
                            Panel panel;
                            if (panels != null && panels.LPanels != null)
                            {
                                panel = panels.LPanels
                                    .FirstOrDefault(p => p.HasVisualElement(showVideoOnCamera.displayElementID));
                            }
                            else
                            {
                                panel = null;
                            }
                            showVideoOnCamera.MonitorNb = GetMonitorNb(panel);
                        }
                        foreach (var changeCameraOnDisplay in trigger.Commands.OfType<ChangeCameraOnDisplayReaction>())
                        {
                            changeCameraOnDisplay.MonitorNb = GetMonitorNb(panels, changeCameraOnDisplay.PanelId);
                        }
                    }
                }
                // The triggers file is saved only if it loaded with a list; a missing file is not
                // a failure.
                return triggers.Save(ConfigurationDirectory);
            }
            return true;
        }

        private bool UpdateVirtualZoneCompositions(Panels panels)
        {
            var virtualCompositions = Load<VirtualZoneCompositions>();
            if(virtualCompositions != null)
            {
                foreach (var composition in virtualCompositions.LvirtualZoneComposition)
                {
                    composition.MonitorNb = GetMonitorNb(panels, composition.LinkId);
                }
                return virtualCompositions.Save(ConfigurationDirectory);
            }
            return true;
        }

        /// <summary>
        /// WindowNb is treated as zero-based and the monitor number as one-based: WindowNb 0 gives
        /// monitor 1, and WindowNb 2 gives 3. A null panel gives 1.
        /// </summary>
        private static int GetMonitorNb(Panel panel)
        {
            if (panel == null)
            {
                return 1;
            }
            return panel.WindowNb + 1;
        }

        /// <summary>
        /// When the panels collection or its list is missing, the lookup is skipped and the null
        /// case yields monitor 1.
        /// </summary>
        private static int GetMonitorNb(Panels panels, long panelId)
        {
            Panel panel;
            if (panels != null && panels.LPanels != null)
            {
                panel = panels.GetPanelBy(panelId);
            }
            else
            {
                panel = null;
            }
            return GetMonitorNb(panel);
        }
    }
}
