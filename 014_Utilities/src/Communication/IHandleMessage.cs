/*
 * Receives incoming non-reply messages from the connection's handler queue.
 */
using Utilities.Communication;

namespace Utilities.Communication
{
    public interface IHandleMessage
    {
        void Handle(Message msg);
    }
}
