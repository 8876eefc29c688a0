/*
 * Rewrites every GenerateRaportReaction in the action triggers so that its time filter and its
 * general filter are referenced by Id instead of being stored as embedded objects. The triggers
 * are then saved back to the configuration directory. Each reaction keeps its Id fields and loses
 * its object fields, so only the Ids remain in the saved configuration. When the triggers cannot
 * be loaded, nothing is written and the update still reports success. A failed save is logged and
 * reported as false.
 */
using System;
using System.Threading.Tasks;
using Calsavex.NIS.Common;
using DorsaTor.Essential;

namespace Server.Core.ConfigurationUpdater
{
    internal class GenerateRaportReactionFixUpdater : ConfigurationUpdaterBase
    {
        public GenerateRaportReactionFixUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version("1.13.31"))
        {
        }

        public override bool PerformUpdate(Version version)
        {

            var actionTriggers = Load<ActionTriggers>();

            if (actionTriggers != null)
            {
                foreach (var trigger in actionTriggers.TriggerList)
                {
                    foreach (var commandReaction in trigger.Commands)
                    {
                        if (commandReaction is GenerateRaportReaction)
                        {
                            var raportReaction = commandReaction as GenerateRaportReaction;
                            if (raportReaction.TimeFilter != null)
                            {
                                // The Id is copied before the object is cleared; swapping these
                                // two lines would lose the reference.
                                raportReaction.TimeFilterId = raportReaction.TimeFilter.Id;
                                raportReaction.TimeFilter = null;
                            }
                            if (raportReaction.Filter != null)
                            {
                                raportReaction.FilterId = raportReaction.Filter.Id;
                                raportReaction.Filter = null;
                            }
                        }
                    }
                }

                if (!actionTriggers.Save(ConfigurationDirectory))
                {
                    Log("GenerateRaportReactionFixUpdater: Saving ActionTriggers FAILED");
                    return false;
                }
            }
            return true;
        }
    }
}
