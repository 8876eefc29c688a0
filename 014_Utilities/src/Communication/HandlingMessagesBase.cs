/*
 * Dispatches each incoming message to the action registered for its type, on behalf of the
 * connection T that owns it; unknown types and failing actions are logged to file instead of
 * thrown.
 */
using Utilities.Tools.Logs;
using System;
using System.Collections.Generic;
using Utilities.Enums;

namespace Utilities.Communication
{
    public abstract class HandlingMessagesBase<T> : IHandleMessage where T : ConnectionBase
    {
        protected T handledParent;
        private Dictionary<MessageType, Action<Message>> handlingActions;
       
        public HandlingMessagesBase(T parent)
        {
            handledParent = parent;
            handlingActions = new Dictionary<MessageType, Action<Message>>();
            // Alive messages are registered as a no-op so keep-alives are not logged as unknown;
            // for the same reason a subclass cannot register alive again, since Add throws on a
            // duplicate type.
            Add(MessageType.alive, DoNothing);
        }

        void DoNothing(Message msg)
        {

        }

        protected void Add(MessageType msgType, Action<Message> action)
        {
            handlingActions.Add(msgType, action);
        }

        public void Handle(Message msg)
        {
            try
            {
                Action<Message> action;
                if (handlingActions.TryGetValue(msg.Type, out action)) {
                    action(msg);
                }
                else
                {
                    LogsTools.AddLogToFile(string.Format("HandlingMessagesBase.Handle: key [MessageType.{0}] not found", msg.Type));
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile(string.Format("HandlingMessagesBase.Handle [MessageType.{0}] {1}", msg.Type, ex));
            }
        }
    }
}
