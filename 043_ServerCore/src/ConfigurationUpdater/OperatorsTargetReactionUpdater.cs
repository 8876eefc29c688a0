/*
 * Fills the OperatorTarget field of every ApplicationReaction in the action triggers, deriving it
 * from the reaction's existing Target, then saves the triggers. A missing trigger file or trigger
 * list is treated as nothing to do and reported as success. A failed save is logged and returns
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;

namespace Server.Core.ConfigurationUpdater
{
    public class OperatorsTargetReactionUpdater : ConfigurationUpdaterBase
    {
        public OperatorsTargetReactionUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version("1.11.0.15"))
        {

        }

        public override bool PerformUpdate(Version version)
        {
            var actionTriggers = Load<ActionTriggers>();
            if (actionTriggers != null && actionTriggers.TriggerList != null)
            {
                DoActionOnTriggers(actionTriggers.TriggerList);
                if (!actionTriggers.Save(ConfigurationDirectory))
                {
                    Log("OperatorsTargetReactionUpdater: Saving ActionTriggers FAILED");
                    return false;
                }
            }
            return true;
        }

        private void DoActionOnTriggers(List<ActionTrigger> triggers)
        {
            foreach (var trigger in triggers)
            {
                // Triggers without a command list are skipped.
                if (trigger.Commands != null)
                {
                    foreach (var app in trigger.Commands.OfType<ApplicationReaction>())
                    {
                        // Stations maps to Stations; every other Target value becomes
                        // StationOrOperator.
                        app.OperatorTarget = app.Target == TargetReactionType.Stations ? OperatorTarget.Stations : OperatorTarget.StationOrOperator;
                    }
                }
            }
        }
    }
}
