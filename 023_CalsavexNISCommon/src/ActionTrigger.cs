/*
 * Stores one trigger that pairs condition tokens with command reactions and runs the commands when
 * the conditions evaluate to true. Initialize must run before ProcessContext, TransferState or
 * SetStatesAppObjectStateCondition. It creates the lock and turns Conditions into a postfix list
 * through Evaluator. ProcessContext selects the conditions that accept a context and takes a
 * snapshot of schedule activity. TryExecute then applies both under the lock, evaluates the
 * postfix list and runs every command outside the lock. The remaining internal methods repoint or
 * drop commands and conditions when an application object or variable is replaced or removed.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.ClientSide;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ActionTrigger : IOwner, IElement, IIdentifiable
    {
        #region Константы

        /// <summary>
        /// Maximum bracket nesting depth passed to Evaluator when Initialize builds the postfix
        /// form of Conditions.
        /// </summary>
        public const int BracketNestingLevel = 3;

        #endregion

        #region Управляемые поля

        /// <summary>
        /// Guards condition state (schedule flags, contexts, Active/LastActive) during evaluation
        /// and state transfer. It is not serialized, so it is null after deserialization until
        /// Initialize creates it again.
        /// </summary>
        [NonSerialized]
        private object _conditionsLock;
        /// <summary>
        /// Postfix form of Conditions built by Initialize. Evaluation and context passing use this
        /// list, not Conditions. It is empty when Conditions is null or conversion failed, and null
        /// before Initialize runs.
        /// </summary>
        [NonSerialized]
        private List<ConditionToken> _postfixConditions;

        private ClientType owner;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Leaves Id at 0, Owner at its default and both lists null.
        /// </summary>
        public ActionTrigger()
        {
        }
        /// <summary>
        /// Takes a new id from Kernel and marks the trigger as owned by the current client type.
        /// IsEnabled stays false and both lists stay null, so the trigger never fires until it is
        /// enabled and given conditions.
        /// </summary>
        public ActionTrigger(string name)
        {
            Name = name;
            Id = Kernel.GetNewId();
            Owner = ClientInfo.AppClientType;
        }

        #endregion

        #region Открытые свойства

        public ClientType Owner { get => owner; set => owner = value; }

        public long Id { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Edited token list. Changing it has no effect on evaluation until Initialize rebuilds
        /// _postfixConditions.
        /// </summary>
        public List<ConditionToken> Conditions { get; set; }
        public List<CommandReaction> Commands { get; set; }
        #endregion

        #region Открытые методы

        /// <summary>
        /// Проверяет, может ли событие сработать по нажатию кнопки.
        /// </summary>
        public bool AllowsManualExecution()
        {
            // A null list has no manual condition. Any ManualCondition token anywhere in the list
            // allows a manual run, whatever other tokens surround it.
            if (Conditions == null)
                return false;

            return Conditions.Any(t => t is ManualCondition);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Returns false without touching commands when variable is null or no reaction refers to
        /// its Id. Otherwise it returns true if at least one reaction reported an update.
        /// </summary>
        public bool UpdateVariableCommands(NumericVariableBase variable)
        {
            if (variable == null)
                return false;
            if (!ContainsVariableCommands(variable.Id))
                return false;

            var updated = false;
            foreach (var command in Commands)
            {
                var varReaction = command as VariableReactionBase;
                if (varReaction != null)
                {
                    // Update is called on every variable reaction, not only on those containing
                    // variable.Id. Each reaction decides for itself whether the variable applies
                    // to it.
                    if (varReaction.Update(variable))
                        updated = true;
                }
            }
            return updated;
        }

        #endregion

        #region Внутренние методы

        internal void Initialize()
        {
            // A new lock object is created on every call, replacing any earlier one.
            _conditionsLock = new object();

            if (Conditions == null)
            {
                _postfixConditions = new List<ConditionToken>();
            }
            else
            {
                Evaluator<ConditionToken, bool>.Error error;
                // On failure, the log gets the trigger name, the error type and the failing token
                // index. The trigger then gets an empty postfix list, so CheckConditions always
                // returns false for it.
                if (!Evaluator<ConditionToken, bool>.TryCreatePostfixExpression(Conditions, BracketNestingLevel, null, out _postfixConditions, out error))
                {
                    Utilities.LogsTools.AddLogToFile(string.Format("Error in scenario \"{0}\": type={1}, index={2}",
                        Name, error.ErrorType.ToString(), error.TokenIndex));
                    _postfixConditions = new List<ConditionToken>();
                }
            }
            SetStatesAppObjectStateCondition();
        }

        internal void SetStatesAppObjectStateCondition()
        {
            // Works on the postfix list, so it needs Initialize to have run first. Only
            // AppObjectStateCondition tokens are told to set their state condition.
            var needsReinitialization = _postfixConditions.Any(x => x is AppObjectStateCondition);
            if (needsReinitialization)
            {
                var appObjectStateConditions = _postfixConditions.OfType<AppObjectStateCondition>();
                foreach (var condition in appObjectStateConditions)
                    condition.SetStateCondition();
            }
        }

        internal void ProcessContext(TriggerContextBase triggerContext)
        {
            // A disabled trigger ignores every context.
            if (!IsEnabled)
                return;
            // Only trigger conditions whose CanUseContext accepts this context take part. If none
            // does, nothing is evaluated, so an unrelated context never fires this trigger's
            // commands.
            var conditionList = _postfixConditions.Where(c => c is TriggerConditionBase && ((TriggerConditionBase)c).CanUseContext(triggerContext)).Select(c => (TriggerConditionBase)c).ToList();
            if (conditionList.Count > 0)
            {
                // Schedule activity is read from Schedules before the lock is taken, one entry per
                // ScheduleCondition in the postfix list.
                var scheduleStates = CreateScheduleStates();
                TryExecute(triggerContext, conditionList, scheduleStates);
            }
        }

        internal void TransferState(List<ConditionToken> newConditions)
        {
            // Does nothing on a trigger that was never initialized, or when either list is empty
            // or null.
            if (_postfixConditions == null)
                return;
            if (_postfixConditions.Count > 0 && newConditions != null)
            {
                foreach (var newItem in newConditions)
                {
                    var newCondition = newItem as TriggerConditionBase;
                    if (newCondition != null)
                    {
                        // Old and new conditions are matched with Equals. When several old
                        // conditions match, the first one in postfix order supplies the state.
                        var oldCondition = _postfixConditions.Where(c => c is TriggerConditionBase && ((TriggerConditionBase)c).Equals(newCondition)).Select(c => (TriggerConditionBase)c).FirstOrDefault();
                        if (oldCondition != null)
                        {
                            // Locks on this trigger's lock, so the copy cannot interleave with a
                            // TryExecute running on the same trigger.
                            lock (_conditionsLock)
                            {
                                // Carries over Active and LastActive, so the replacement condition
                                // does not restart from false.
                                newCondition.Active = oldCondition.Active;
                                newCondition.LastActive = oldCondition.LastActive;
                            }
                        }

                    }
                }
            }
        }

        internal void CancelCommands()
        {
            // A null command list is a no-op. Otherwise every command gets Cancel, in list order.
            if (Commands != null)
            {
                foreach (var command in Commands)
                {
                    command.Cancel();
                }
            }
        }

        internal bool ChangeAppObjectConditions(AppObject oldObj, AppObject newObj)
        {
            // Edits the condition objects in place and returns true only if at least one
            // AppObjectConditionBase referred to oldObj.Id. The postfix list is not rebuilt here.
            var conditions = Conditions;
            if (conditions == null)
                return false;
            if (!conditions.Exists(c => (c is AppObjectConditionBase) && ((AppObjectConditionBase)c).AppObjectId == oldObj.Id))
                return false;

            if (conditions.Count == 0)
            {
                conditions = null;
            }
            else
            {
                foreach (var item in conditions)
                {
                    if (item is AppObjectConditionBase)
                    {
                        if (((AppObjectConditionBase)item).AppObjectId == oldObj.Id)
                            ((AppObjectConditionBase)item).UpdateAppObjectCondition(newObj.Id);
                    }
                }
                Conditions = conditions;
            }
            return true;
        }

        /// <summary>
        /// Gives commands that refer to Obj.Id the current Obj instance. AppObjectCommandReaction
        /// entries are updated through UpdateAppObject, and AddProgramAlarmReaction entries get
        /// AppObj reassigned. When no AppObjectCommandReaction refers to Obj.Id, it returns false
        /// before the loop, so alarm reactions are left as they were.
        /// </summary>
        internal bool UpdateAppObjectCommands(AppObject Obj)
        {
            var commands = Commands;
            if (commands == null)
                return false;
            if (!commands.Exists(c => (c is AppObjectCommandReaction) && ((AppObjectCommandReaction)c).AppObjectId == Obj.Id))
                return false;

            if (commands.Count == 0)
            {
                Commands = null;
            }
            else
            {
                foreach (var item in commands)
                {
                    if (item is AppObjectCommandReaction)
                    {
                        if (((AppObjectCommandReaction)item).AppObjectId == Obj.Id)
                            ((AppObjectCommandReaction)item).UpdateAppObject(Obj);
                    }
                    else if (item is AddProgramAlarmReaction)
                    {
                        var cmd = (AddProgramAlarmReaction)item;
                        if (cmd.AppObj != null && cmd.AppObj.Id == Obj.Id)
                            cmd.AppObj = Obj;
                    }
                }
                Commands = commands;
            }
            return true;
        }

        internal bool ChangeAppObjectCommands(AppObject oldObj, AppObject newObj)
        {
            // Unlike UpdateAppObjectCommands, there is no check that anything refers to oldObj. It
            // returns true whenever Commands is non-null, and an empty list is stored back as
            // null.
            var commands = Commands;
            if (commands == null)
                return false;

            if (commands.Count == 0)
            {
                Commands = null;
            }
            else
            {
                foreach (var item in commands)
                {
                    if (item is AppObjectCommandReaction)
                    {
                        if (((AppObjectCommandReaction)item).AppObjectId == oldObj.Id)
                            ((AppObjectCommandReaction)item).UpdateAppObject(newObj);
                    }
                    else if (item is AddProgramAlarmReaction)
                    {
                        var cmd = (AddProgramAlarmReaction)item;
                        if (cmd.AppObj != null && cmd.AppObj.Id == oldObj.Id)
                            cmd.AppObj = newObj;
                    }
                }
                Commands = commands;
            }
            return true;
        }

        internal bool RemoveAppObjectCommands(long appObjectId)
        {
            var commands = Commands;
            if (commands == null)
                return false;
            if (!commands.Exists(c => (c is AppObjectCommandReaction) && ((AppObjectCommandReaction)c).AppObjectId == appObjectId))
                return false;

            // Keeps every command except AppObjectCommandReaction entries for appObjectId, in
            // their original order. Example: [A(5), Mail, A(7)] with id 5 gives [Mail, A(7)]. An
            // empty result is stored as null.
            var newCommands = commands.Where(c => !(c is AppObjectCommandReaction) || ((c is AppObjectCommandReaction) && ((AppObjectCommandReaction)c).AppObjectId != appObjectId)).ToList();
            if (newCommands.Count == 0)
                Commands = null;
            else
                Commands = newCommands;
            return true;
        }

        internal bool RemoveVariableCommands(long variableId)
        {
            // A true result from this check also guarantees that Commands is non-null for the
            // filter below.
            if (!ContainsVariableCommands(variableId))
                return false;
            // Removes only variable reactions whose Contains reports variableId. Other reactions
            // stay in order, and an empty result becomes null.
            var newCommands = Commands.Where(c => !(c is VariableReactionBase) || ((c is VariableReactionBase) && !((VariableReactionBase)c).Contains(variableId))).ToList();
            if (newCommands.Count == 0)
                Commands = null;
            else
                Commands = newCommands;
            return true;
        }

        private bool ContainsVariableCommands(long variableId)
        {
            var commands = Commands;
            // Reads Commands once into a local, so the null check and the search see the same
            // list.
            if (commands == null || !commands.Exists(c => (c is VariableReactionBase) && ((VariableReactionBase)c).Contains(variableId)))
                return false;

            return true;
        }

        #endregion

        #region Закрытые методы

        private bool TryExecute(TriggerContextBase triggerContext, List<TriggerConditionBase> conditionList, List<KeyValuePair<ScheduleCondition, bool>> scheduleStates)
        {
            bool result;
            // Schedule flags and contexts are applied, evaluated and cleared as one step. This
            // keeps a concurrent call from mixing its context into this evaluation.
            lock (_conditionsLock)
            {
                foreach (var pair in scheduleStates)
                {
                    pair.Key.Active = pair.Value;
                }
                foreach (var condition in conditionList)
                {
                    condition.SetContext(triggerContext);
                }
                result = CheckConditions();
                // Contexts are reset after evaluation, so later evaluations do not see this
                // context.
                foreach (var condition in conditionList)
                {
                    condition.ResetContext(triggerContext);
                }
            }
            // Commands run outside the lock and only when the expression is true and Commands is
            // non-null.
            if (result && Commands != null)
            {
                // The context source is passed to commands, with the trigger itself used when the
                // source is null.
                object source = triggerContext.Source != null ? triggerContext.Source : this;
                foreach (var command in Commands)
                {
                    // Commands are started in list order. Each command decides through
                    // ExecuteAsAsyncIfNeeded whether it runs asynchronously.
                    command.ExecuteAsAsyncIfNeeded(source);
                }
            }
            return result;
        }

        private bool CheckConditions()
        {
            // A missing or empty postfix list counts as false.
            if (_postfixConditions == null || _postfixConditions.Count == 0)
                return false;

            bool result;
            Evaluator<ConditionToken, bool>.Error error;
            // An evaluation error also counts as false and is not logged here.
            if (!Evaluator<ConditionToken, bool>.TryEvaluate(_postfixConditions, out result, out error))
                return false;
            return result;
        }

        private List<KeyValuePair<ScheduleCondition, bool>> CreateScheduleStates()
        {
            // Pairs each ScheduleCondition with the current activity of its schedule. TryExecute
            // later applies these pairs inside the lock.
            return _postfixConditions.Where(c => c is ScheduleCondition).Select(c => new KeyValuePair<ScheduleCondition, bool>((ScheduleCondition)c, Schedules.Active(((ScheduleCondition)c).ScheduleId))).ToList();
        }

        #endregion
    }
}
