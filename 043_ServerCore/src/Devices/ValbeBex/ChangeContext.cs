/*
 * Holds the active change state and the compound change being built; Process hands itself to the
 * current state, which may fill in Change and replace State for later calls.
 */
#region Using Directives


#endregion

namespace Server.Core.Devices.ValbeBex
{
    internal class ChangeContext
    {
        #region Construction

        public ChangeContext(ChangeState state)
        {
            State = state;
            Change = new CompoundChange();
        }

        #endregion

        #region Properties

        public ChangeState State { get; set; }

        public CompoundChange Change { get; private set; }

        #endregion

        #region Operations

        public bool Process()
        {
            return State.Process(this);
        }

        #endregion
    }
}
