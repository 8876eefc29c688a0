/*
 * Registers two incoming message types with the shared handler table so that each one forces a
 * logout on the parent client. The message body is ignored, and each handler only calls the
 * matching logout method on the parent.
 */
using Utilities.Communication;

namespace Calsavex.NIS.Common.ClientSide
{
    class HandlingMessagesClientSideBase<T> : HandlingMessagesBase<T>
        where T : ClientSideBase
    {
        internal HandlingMessagesClientSideBase(T parent)
            : base(parent)
        {
            Add((MessageType)178, GotLogoutDueToLicenseLimitExceeded);
            Add((MessageType)179, GotLogoutDuePasswordChange);
        }
        private void GotLogoutDueToLicenseLimitExceeded(Message msg)
        {
            handledParent.LogoutDueToLicenseLimitExceeded();
        }
        private void GotLogoutDuePasswordChange(Message msg)
        {
            handledParent.LogoutDueToPasswordChanged();
        }
    }
}
