/*
 * Context reporting an object's state: Id is the object id, State is the kind of state and Value
 * is its integer value.
 */
using Calsavex.NIS.Common.BaseClasses;

namespace Calsavex.NIS.Common
{
    public class AppObjectStateContext : TriggerContext<int>
    {
        private readonly State _state;

        public AppObjectStateContext(long id, State state, int value) : base(null, id, value)
        {
            _state = state;
        }

        public State State
        {
            get { return _state; }
        }
    }
}
