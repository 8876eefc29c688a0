/*
 * Holds the configured action triggers and routes every runtime event to them. Each On… handler,
 * and Execute, wraps its event data in a context object of a type specific to that event and
 * passes that context to ProcessContext. The event handlers pass it to every trigger in the list;
 * Execute passes it to one trigger. The Update, Change and Remove methods push edits of app
 * objects and variables into all triggers and return true when at least one trigger changed, so
 * the caller knows to save. Save carries runtime condition state from old triggers to new ones
 * with the same Id before initializing them. Items and TriggerList read and write the same field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ActionTriggers : OwnerItemsConfiguration<ActionTriggers, ActionTrigger, ActionTriggersXml>
    {
        /// <summary>
        /// Backing store shared by TriggerList, the serialized form, and Items, the form the base
        /// configuration class uses. OnInstanceCreated replaces null with an empty list so the
        /// loops below can iterate it.
        /// </summary>
        private List<ActionTrigger> _triggerList;
        public List<ActionTrigger> TriggerList
        {
            get { return _triggerList; }
            set { _triggerList = value; }
        }

        [XmlIgnore]
        public override List<ActionTrigger> Items
        {
            get { return _triggerList; }
            set { _triggerList = value; }
        }
        protected override bool CreateAlways
        {
            get
            {
                return true;
            }
        }

        public ActionTriggers()
        {
        }

        public void Init()
        {
            // Triggers are initialized before the fire-event subscription is added, so they are
            // ready before OnTriggerFire can reach ProcessContext.
            Initialize(TriggerList);
            Manager.LoadFromManager<DorsaTor.Essential.Triggers>().IsTriggerFire += new EventHandler<DorsaTor.Essential.TriggerEventArgs>(OnTriggerFire);
        }

        public bool UpdateAppObjectCommands(AppObject Elem)
        {
            // The flag is only ever set and the loop never stops early, so every trigger gets the
            // update even after one has reported a change.
            bool save = false;
            foreach (ActionTrigger trigger in TriggerList)
            {
                if (trigger.UpdateAppObjectCommands(Elem))
                {
                    save = true;
                }
            }
            return save;
        }

        public bool ChangeAppObjectCommands(AppObject oldElem, AppObject newElem)
        {
            bool save = false;
            var list = TriggerList;
            foreach (ActionTrigger trigger in list)
            {
                // Both calls are stored in separate variables before they are combined. The
                // condition update therefore runs even when the command update already reported a
                // change; a single || would skip it.
                bool save1 = trigger.ChangeAppObjectCommands(oldElem, newElem);
                bool save2 = trigger.ChangeAppObjectConditions(oldElem, newElem);
                if (save1 || save2)
                {
                    save = true;
                }
            }
            return save;
        }

        public bool RemoveAppObjectCommands(long appObjectId)
        {
            bool save = false;
            foreach (ActionTrigger trigger in TriggerList)
            {
                // The trigger is called before the || is read, so every trigger is processed.
                save = trigger.RemoveAppObjectCommands(appObjectId) || save;
            }
            return save;
        }

        public bool RemoveVariableCommands(long variableId)
        {
            bool save = false;
            foreach (ActionTrigger trigger in TriggerList)
            {
                // Same order as above: every trigger is processed.
                save = trigger.RemoveVariableCommands(variableId) || save;
            }
            return save;
        }
        public bool UpdateVariableCommands(NumericVariableBase variable)
        {
            bool save = false;
            // A null variable returns false without touching any trigger.
            if (variable != null)
            {
                foreach (ActionTrigger trigger in TriggerList)
                {
                    // Same order as the remove methods; every trigger is updated.
                    save = trigger.UpdateVariableCommands(variable) || save;
                }
            }
            return save;
        }

        public override bool Save(List<ActionTrigger> newTriggers)
        {
            // A null list returns false and leaves the current triggers as they are.
            if (newTriggers != null)
            {
                List<ActionTrigger> oldTriggers = TriggerList;
                foreach (ActionTrigger newTrigger in newTriggers)
                {
                    // Triggers are matched by Id. A new trigger with no old counterpart gets no
                    // transferred state, and with duplicate Ids only the first old match is used.
                    // For example, with old Ids 1 and 2 and new Ids 2 and 3, only trigger 2
                    // receives state.
                    ActionTrigger oldTrigger = oldTriggers.Where(t => t.Id == newTrigger.Id).FirstOrDefault();
                    if (oldTrigger != null)
                    {
                        oldTrigger.TransferState(newTrigger.Conditions);
                    }
                }
                // The new triggers are initialized before the base save receives them.
                Initialize(newTriggers);
                return base.Save(newTriggers);
            }
            return false;
        }

        public void Execute(long triggerId, Object source)
        {
            // An unknown Id yields null, and the call then does nothing.
            ActionTrigger ActionTrigger = GetActionTriggerById(triggerId);
            if (ActionTrigger != null)
            {
                ManualContext Context = new ManualContext(source);
                ActionTrigger.ProcessContext(Context);
            }
        }

        public ActionTrigger GetActionTriggerById(long triggerId)
        {
            return TriggerList.Where(t => t.Id == triggerId).FirstOrDefault();
        }

        internal void OnCategoryOccured(Log l)
        {
            TriggerContextBase Context;
            // One context is built for each category configured for the log's type, and all
            // triggers process each one in turn. A log type with no categories reaches no trigger.
            foreach (LogCategory category in Manager.LoadFromManager<LogCategories>().GetCategoriesByLogType(l.LType))
            {
                Context = new LogCategoryContext(category, l, category);
                foreach (ActionTrigger trigger in TriggerList)
                {
                    trigger.ProcessContext(Context);
                }
            }
        }

        internal void OnNewLog(Log log)
        {
            TriggerContextBase Context;
            // The context type follows the log's runtime class, tested in this order. Device logs
            // carry the AppObject looked up by DevId, user logs carry the user Id, and access
            // events carry their device and its Id. Any other log is passed with user Id 0.
            if (log is DeviceLog)
            {
                DeviceLog l = (DeviceLog)log;
                AppObject element = Manager.LoadFromManager<AppObjects>().GetAppObjectById(l.DevId);
                Context = new AppObjectEventContext(element, l.DevId, l, element);
            }
            else if (log is UserLog)
            {
                UserLog userLog = (UserLog)log;
                Context = new AppEventContext(userLog.UserId, log);
            }
            else if (log is Calsavex.NIS.Common.AccessEvents.AccessEvent)
            {
                var accessEvent = (Calsavex.NIS.Common.AccessEvents.AccessEvent)log;
                Context = new TriggerContext<Calsavex.NIS.Common.AccessEvents.AccessEvent>(accessEvent.Device, accessEvent.Device.Id, accessEvent);
            }
            else
            {
                Context = new AppEventContext(0, log);
            }
            foreach (ActionTrigger trigger in TriggerList)
            {
                trigger.ProcessContext(Context);
            }
        }

        internal void OnNewState(AppObject source, State state, int value)
        {
            // The list reference is read once into a local. If the TriggerList property is
            // reassigned while triggers run, this loop continues over the list it started with.
            var triggerList = TriggerList;
            AppObjectStateContext Context = new AppObjectStateContext(source.Id, state, value);
            foreach (ActionTrigger trigger in triggerList)
            {
                trigger.ProcessContext(Context);
            }
        }

        public void OnUserIdleChange(long userId, bool val)
        {
            var triggerList = TriggerList;
            IdleContext Context = new IdleContext(userId, val);
            foreach (ActionTrigger trigger in triggerList)
            {
                trigger.ProcessContext(Context);

            }
        }

        internal void OnVirtualZoneAppChange(long virtId, long compId, bool val)
        {
            List<ActionTrigger> tempTriggerList = TriggerList;
            VirtualZoneAppearanceContext Context = new VirtualZoneAppearanceContext(virtId, compId, val);
            foreach (ActionTrigger trigger in tempTriggerList)
            {
                trigger.ProcessContext(Context);
            }
        }

        internal void OnScheduleChanged(long scheduleId, bool isActive)
        {
            var triggerList = TriggerList;
            ScheduleContext Context = new ScheduleContext(scheduleId, isActive);

            foreach (ActionTrigger trigger in triggerList)
            {
                trigger.ProcessContext(Context);
            }
        }

        void OnTriggerFire(object sender, DorsaTor.Essential.TriggerEventArgs e)
        {
            var triggerList = TriggerList;
            // Fire events from the DorsaTor Triggers manager become a TriggContext holding the
            // event Id, with the flag always true.
            TriggContext Context = new TriggContext(e.Id, true);
            foreach (ActionTrigger trigger in triggerList)
            {
                trigger.ProcessContext(Context);
            }
        }


        internal void OnVariableChanged<T>(long variableId, T value)
        {
            List<ActionTrigger> tempTriggerList = TriggerList;
            // The value keeps its type T inside the context, so one handler serves variables of
            // any value type.
            VariableContext<T> Context = new VariableContext<T>(variableId, value);
            foreach (ActionTrigger trigger in tempTriggerList)
            {
                trigger.ProcessContext(Context);
            }
        }

        protected override void OnInstanceCreated(bool isDefault)
        {
            if (TriggerList == null)
            {
                TriggerList = new List<ActionTrigger>();
            }
        }

        private void Initialize(List<ActionTrigger> newTriggers)
        {
            // Null is tolerated so Init and Save can pass their lists straight through.
            if (newTriggers != null)
            {
                foreach (ActionTrigger trigger in newTriggers)
                {
                    trigger.Initialize();
                }
            }
        }
    }
}
