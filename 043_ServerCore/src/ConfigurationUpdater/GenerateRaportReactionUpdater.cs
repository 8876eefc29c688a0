/*
 * Converts the days, hours and minutes stored on each GenerateRaportReaction into a SetTimeFilter
 * obtained from CountDateTime, attaches that filter to the reaction and zeroes the three old
 * fields. Every filter created along the way is collected and, after the action triggers are
 * saved, written out as a SetTimeFilters list. The triggers are saved first, so a failed trigger
 * save leaves the filters unsaved. When no triggers are loaded, the update counts as a success and
 * nothing is written.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calsavex.NIS.Common;
using DorsaTor.Essential;

namespace Server.Core.ConfigurationUpdater
{
    internal class GenerateRaportReactionUpdater : ConfigurationUpdaterBase
    {
        public GenerateRaportReactionUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version("1.12.0.5"))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            var actionTriggers = Load<ActionTriggers>();
            // Holds only the filters made in this run; the saved SetTimeFilters list is built from
            // it alone.
            var createdFilters = new List<SetTimeFilter>();

            if (actionTriggers != null)
            {
                foreach (var trigger in actionTriggers.TriggerList)
                {
                    foreach (var commandReaction in trigger.Commands)
                    {
                        if (commandReaction is GenerateRaportReaction)
                        {
                            var raportReaction = commandReaction as GenerateRaportReaction;
                            var timeFilter = CountDateTime.Instance.GetSetTimeFilter(raportReaction.Days, raportReaction.Hours, raportReaction.Minutes);
                            if (timeFilter == null)
                            {
                                Log($"GenerateRaportReactionUpdater: Process creating TimeFilters with parameter:{raportReaction.Days}d, {raportReaction.Hours}h:{raportReaction.Minutes}m FAILED");
                                // A reaction whose filter could not be built keeps its Days, Hours
                                // and Minutes unchanged and gets no filter.
                                continue;
                            }
                            createdFilters.Add(timeFilter);
                            raportReaction.TimeFilter = timeFilter;
                            raportReaction.Days = 0;
                            raportReaction.Hours = 0;
                            raportReaction.Minutes = 0;
                        }
                    }
                }

                if (!actionTriggers.Save(ConfigurationDirectory))
                {
                    Log("GenerateRaportReactionUpdater: Saving ActionTriggers FAILED");
                    return false;
                }
                var timeFilters = new SetTimeFilters() { SetTimeFiltersList = createdFilters };
                if (!timeFilters.Save(ConfigurationDirectory))
                {
                    Log("GenerateRaportReactionUpdater: Saving TimeFilters FAILED");
                    return false;
                }
            }
            return true;
        }
    }
}
