/*
 * Gives every AddAlarmReaction that has no TargetItem a CommandTargetItem built from
 * OperatorTarget.AlarmChanged and 0, across all action triggers, then saves the triggers. Returns
 * false only when that save fails. When no triggers or trigger list load, nothing is written and
 * true is returned.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace Server.Core.ConfigurationUpdater
{
    public class OperatorTargetOnAppAlarmReaction : ConfigurationUpdaterBase
    {
        #region Constructors

        public OperatorTargetOnAppAlarmReaction(string configurationDirectory, string logDirectory) :
            base(configurationDirectory, logDirectory, new System.Version("1.15.90"))
        { }

        #endregion
        #region Public methods

        public override bool PerformUpdate(System.Version version)
        {
            var triggers = Load<ActionTriggers>();

            // The save runs whenever a trigger list exists, even if no reaction needed a target.
            if (triggers != null && triggers.TriggerList != null)
            {
                DoActionOnTriggers(triggers.TriggerList);
                if (!triggers.Save(ConfigurationDirectory))
                {
                    Log("OperatorTargetOnAppAlarmReaction: Saving ActionTriggers FAILED");
                    return false;
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Triggers with null Commands are skipped, and reactions that already have a TargetItem
        /// keep it.
        /// </summary>
        private void DoActionOnTriggers(List<ActionTrigger> triggers)
        {
            foreach (var item in triggers)
            {
                if (item.Commands != null)
                {
                    foreach (var raport in item.Commands.OfType<AddAlarmReaction>())
                    {
                        if (raport.TargetItem == null)
                        {
                            raport.TargetItem = new CommandTargetItem(OperatorTarget.AlarmChanged, 0);
                        }
                    }
                }
            }
        }
    }
}
