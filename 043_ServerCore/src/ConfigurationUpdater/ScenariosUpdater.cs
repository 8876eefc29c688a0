/*
 * Version 1.6.51 update that converts the old scenarios and reactions into action triggers. Each
 * scenario becomes a trigger with the same id; its condition list is turned into a token sequence,
 * and its commands are copied from the reaction it referenced. Each reaction also becomes its own
 * manually fired trigger with a fresh id taken from the GlobalId.xml counter. The resulting
 * reaction-to-trigger map is then used to rewrite cancel and execute commands, reaction buttons on
 * panels, and mouse reactions of virtual zone compositions, and everything is saved together with
 * the advanced counter.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common;
using System.Linq;
using System;

namespace Server.Core.ConfigurationUpdater
{
    public class ScenariosUpdater : ConfigurationUpdaterBase
    {
        /// <summary>
        /// Holds the last id handed out. It is read before new trigger ids are assigned and written
        /// back after all other files.
        /// </summary>
        const string IdFileName = "GlobalId.xml";

        /// <summary>
        /// Loaded at the start of PerformUpdate and read by both ConvertScenario and
        /// ConvertReactions, so it must be set before either of them runs.
        /// </summary>
        Reactions reactions;
        /// <summary>
        /// Running counter for reaction triggers, advanced once per reaction.
        /// </summary>
        private long _id;

        public ScenariosUpdater(string configurationDirectory, string logDirectory) 
            : base(configurationDirectory, logDirectory, new Version(1, 6, 51))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            reactions = Load<Reactions>();    
            // Scenarios are converted first so that reaction triggers can be checked against their
            // names.
            var triggers = ConvertSceanarios();
            var dictionary = ConvertReactions();

            foreach (var pair in dictionary)
            {
                // A reaction trigger whose name is already taken gets one asterisk appended. For
                // example, a reaction named Alarm next to a scenario named Alarm becomes Alarm*.
                // The check also covers reaction triggers added earlier in this loop.
                if (triggers.Where(t => t.Name == pair.Value.Name).FirstOrDefault() != null)
                {
                    pair.Value.Name += "*";
                }
                triggers.Add(pair.Value);
            }
            // Commands are remapped only after all triggers exist, because cancel and execute
            // commands must point at triggers built from reactions.
            UpdateCommands(triggers, dictionary);
            var panels = UpdatePanels(dictionary);
            var virtualCompositions = UpdateVirtualCompositions(dictionary);
            // With no triggers at all, nothing is written: not the panels, the compositions or the
            // counter.
            if (triggers.Count > 0)
            {
                // The save order is triggers, panels, compositions, then the counter. The first
                // failure stops the rest, and files already written stay written.
                if (
                   !new ActionTriggers()
                   { 
                       TriggerList = triggers 
                   }
                   .Save(ConfigurationDirectory))
                {
                    Log("Saving ActionTriggers FAILED");
                    return false;
                }
                if (panels != null && !panels.Save(ConfigurationDirectory))
                {
                    Log("Saving Panels FAILED");
                    return false;
                }
                if (virtualCompositions != null && !virtualCompositions.Save(ConfigurationDirectory))
                {
                    Log("Saving VirtualZoneCompositions FAILED");
                    return false;
                }
                if (!Loader.Save(ConfigurationDirectory + IdFileName, _id))
                {
                    Log("Saving GlobalId FAILED");
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the condition tokens in list order. Each condition may be preceded by an opening
        /// bracket and followed by a closing one. Every condition but the last is followed by OR
        /// when its Operation flag is set, and by AND otherwise.
        /// </summary>
        private ActionTrigger ConvertScenario(Scenario scenario)
        {
            var trigger = new ActionTrigger();
            trigger.Id = scenario.Id;
            trigger.Name = scenario.Name;
            //Conditions
            if (scenario.ConditionsList != null && scenario.ConditionsList.Count > 0)
            {
                trigger.Conditions = new List<ConditionToken>();
                // A single condition gets no operator; the Operation flag of the last condition is
                // never read.
                if (scenario.ConditionsList.Count == 1)
                {
                    if (scenario.ConditionsList[0].Open)
                    {
                        trigger.Conditions.Add(CommonConditionTokens.OpeningBracket);
                    }
                    trigger.Conditions.Add(ConvertCondition(scenario.ConditionsList[0]));
                    if (scenario.ConditionsList[0].Close)
                    {
                        trigger.Conditions.Add(CommonConditionTokens.ClosingBracket);
                    }
                }
                else
                {
                    for (int i = 0; i < scenario.ConditionsList.Count-1; i++)
                    {
                        if (scenario.ConditionsList[i].Open)
                        {
                            trigger.Conditions.Add(CommonConditionTokens.OpeningBracket);
                        }
                        trigger.Conditions.Add(ConvertCondition(scenario.ConditionsList[i]));
                        if(scenario.ConditionsList[i].Close)
                        {
                            trigger.Conditions.Add(CommonConditionTokens.ClosingBracket);
                        }
                        if(scenario.ConditionsList[i].Operation)
                        {
                            trigger.Conditions.Add(CommonConditionTokens.OrOperator);
                        }
                        else
                        {
                            trigger.Conditions.Add(CommonConditionTokens.AndOperator);
                        }

                    }
                    // The last condition is written without a trailing operator.
                    if (scenario.ConditionsList[scenario.ConditionsList.Count-1].Open)
                    {
                        trigger.Conditions.Add(CommonConditionTokens.OpeningBracket);
                    }
                    trigger.Conditions.Add(ConvertCondition(scenario.ConditionsList[scenario.ConditionsList.Count-1]));
                    if (scenario.ConditionsList[scenario.ConditionsList.Count-1].Close)
                    {
                        trigger.Conditions.Add(CommonConditionTokens.ClosingBracket);
                    }
                }
            }
            // A schedule is ANDed onto the existing conditions, which are first wrapped in one
            // more pair of brackets. For example, A OR B with schedule 7 becomes ( A OR B ) AND
            // Schedule(7). With no conditions, the schedule is the only token.
            if (scenario.ScheduleId != 0)
            {
                if (trigger.Conditions != null && trigger.Conditions.Count > 0)
                {
                    trigger.Conditions.Insert(0, CommonConditionTokens.OpeningBracket);
                    trigger.Conditions.Add(CommonConditionTokens.ClosingBracket);
                    trigger.Conditions.Add(CommonConditionTokens.AndOperator);
                }
                else
                {
                    trigger.Conditions = new List<ConditionToken>();
                }
                trigger.Conditions.Add(new ScheduleCondition(scenario.ScheduleId));
            }
            // The trigger is enabled exactly when the scenario's CheckCondition flag was set.
            trigger.IsEnabled = scenario.CheckCondition;
            //Reaction
            var reaction = reactions?.LReactions.FirstOrDefault(x => x.Id == scenario.ReactionId);
            if (reaction != null && reaction.LCommandReactions.Count > 0)
            {
                trigger.Commands = new List<CommandReaction>();
                foreach (var command in reaction.LCommandReactions)
                {
                    trigger.Commands.Add(command);
                }
            }
            return trigger;
        }
        /// <summary>
        /// Maps state conditions to AppObjectStateCondition, keeping their Active and LastActive
        /// flags, and event conditions to AppObjectEventCondition. Any other condition type yields
        /// null.
        /// </summary>
        private static AppObjectConditionBase ConvertCondition(ScenarioConditionBase condition)
        {
            if (condition is ScenarioCondition)
            {
                var c = (ScenarioCondition)condition;
                return new AppObjectStateCondition(c.AppObjectId, c.AppObjectState, c.StateValue)
                {
                    Active = c.Active,
                    LastActive = c.LastActive
                };
            }
            else if (condition is ScenarioEventCondition)
            {
                var c = (ScenarioEventCondition)condition;
                return new AppObjectEventCondition(c.AppObjectId, c.ActivateLogType, c.DamageType, c.PersonName);
            }
            return null;
        }
        /// <summary>
        /// Returns an empty list when the actions file does not load, so the later steps still run
        /// with reaction triggers only.
        /// </summary>
        private List<ActionTrigger> ConvertSceanarios()
        {
            var triggers = new List<ActionTrigger>();
            var actions = Load<Actions>();
            if (actions != null)
            {
                foreach (var scenario in actions.LScenarios)
                {
                    var trigger = ConvertScenario(scenario);
                    triggers.Add(trigger);
                }
            }
            return triggers;
        }
        private Dictionary<long, ActionTrigger> ConvertReactions()
        {
            var reactionIdToNewTrigger = new Dictionary<long, ActionTrigger>();
            // The counter starts from the value stored in GlobalId.xml. For example, a stored 40
            // and three reactions give triggers 41, 42 and 43, and 43 is saved back.
            _id = Loader.LoadCore<long>(ConfigurationDirectory + IdFileName);
            if (reactions != null)
            {
                foreach (var reaction in reactions.LReactions)
                {
                    var trigger = ConvertReaction(reaction, ++_id);
                    // Keys are the old reaction ids, so a reaction id that appears twice makes
                    // Dictionary.Add throw.
                    reactionIdToNewTrigger.Add(reaction.Id, trigger);
                }
            }
            return reactionIdToNewTrigger;
        }
        /// <summary>
        /// Points each reaction button at the trigger made from its reaction by setting TriggerId.
        /// Buttons with ReactionId 0 or an unmapped id are left unchanged, and ReactionId itself is
        /// kept.
        /// </summary>
        private Panels UpdatePanels(Dictionary<long, ActionTrigger> reactionToTrigger)
        {
            var panels = Load<Panels>();
            if (panels != null)
            {
                foreach (var panel in panels.LPanels)
                {
                    foreach (var elem in panel.GetElementsOfType<ReactionButtonElement>())
                    {
                        if (elem.ReactionId != 0)
                        {
                            if (reactionToTrigger.ContainsKey(elem.ReactionId))
                            {
                                elem.TriggerId = reactionToTrigger[elem.ReactionId].Id;
                            }
                        }
                    }
                }
            }
            return panels;
        }
        private VirtualZoneCompositions UpdateVirtualCompositions(Dictionary<long, ActionTrigger> reactionToTrigger)
        {
            var virtualCompositions = Load<VirtualZoneCompositions>();
            if (virtualCompositions != null)
            {
                foreach (var elem in virtualCompositions.LvirtualZoneComposition)
                {
                    // The single mouse reaction id is replaced in place by the new trigger id when
                    // it is mapped.
                    if (reactionToTrigger.ContainsKey(elem.MouseReactionId))
                    {
                        elem.MouseReactionId = reactionToTrigger[elem.MouseReactionId].Id;
                    }
                    if (elem.MouseReactionListId != null && elem.MouseReactionListId.Count > 0)
                    {
                        // Ids with no matching reaction are dropped from the list, and the rest
                        // are replaced by trigger ids. For example, [5, 9] with only 5 mapped to
                        // 41 becomes [41].
                        var triggerList = elem.MouseReactionListId.Where(i => reactionToTrigger.ContainsKey(i)).ToList();
                        for (int i = 0; i < triggerList.Count; i++)
                        {
                            triggerList[i] = reactionToTrigger[triggerList[i]].Id;
                        }
                        elem.MouseReactionListId = triggerList;
                    }
                }
            }
            return virtualCompositions;
        }
        /// <summary>
        /// Replaces references to old reactions inside every trigger's commands with references to
        /// the new triggers, keeping each command's delay.
        /// </summary>
        private static void UpdateCommands(List<ActionTrigger> triggers, Dictionary<long, ActionTrigger> reactionToTrigger)
        {
            foreach (var trigger in triggers)
            {
                if (trigger.Commands != null)
                {
                    // Walks backwards so that RemoveAt does not shift entries that are still to be
                    // visited.
                    for (int i = trigger.Commands.Count - 1; i >= 0; i--)
                    {
                        if (trigger.Commands[i] is CancelOtherReaction)
                        {
                            var cancel = (CancelOtherReaction)trigger.Commands[i];
                            if (reactionToTrigger.ContainsKey(cancel.OtherReactionId))
                            {
                                trigger.Commands[i] = new CancelTriggerReaction(reactionToTrigger[cancel.OtherReactionId]);
                                trigger.Commands[i].Delay = cancel.Delay;
                            }
                            else
                            {
                                // A cancel command whose target reaction has no trigger is
                                // removed.
                                trigger.Commands.RemoveAt(i);
                            }
                        }
                        else if (trigger.Commands[i] is ExecuteReactionReaction)
                        {
                            var exec = (ExecuteReactionReaction)trigger.Commands[i];
                            if (exec.ReactionToExecute != null && reactionToTrigger.ContainsKey(exec.ReactionToExecute.Id))
                            {
                                trigger.Commands[i] = new ExecuteTriggerReaction(reactionToTrigger[exec.ReactionToExecute.Id]);
                                trigger.Commands[i].Delay = exec.Delay;
                            }
                            else
                            {
                                // An execute command with no target, or with an unmapped target,
                                // is removed.
                                trigger.Commands.RemoveAt(i);
                            }
                        }
                    }
                    // A trigger left without commands gets null rather than an empty list, like
                    // triggers that never had any commands.
                    if (trigger.Commands.Count == 0)
                    {
                        trigger.Commands = null;
                    }
                }
            }
        }
        /// <summary>
        /// Reaction triggers are always enabled and have a ManualCondition as their only condition
        /// token, so they fire only when started by hand.
        /// </summary>
        private static ActionTrigger ConvertReaction(Reaction reaction, long id)
        {
            var trigger = new ActionTrigger();
            trigger.Name = reaction.Name;
            trigger.Id = id;
            trigger.IsEnabled = true;
            //Condition
            trigger.Conditions = new List<ConditionToken>();
            trigger.Conditions.Add(new ManualCondition());
            //Reaction
            if (reaction.LCommandReactions.Count > 0)
            {
                trigger.Commands = new List<CommandReaction>();
                foreach (var command in reaction.LCommandReactions)
                {
                    trigger.Commands.Add(command);
                }
            }
            return trigger;
        }
    }
}
