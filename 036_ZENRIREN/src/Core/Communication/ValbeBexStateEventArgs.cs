using System;

namespace ZENRIREN.Core.Communication
{
    /// <summary>
    /// Carries one state read from the controller.
    /// </summary>
    public class ValbeBexStateEventArgs : EventArgs
    {
        public ValbeBexStateEventArgs(IValbeBexsResponseFrameState state)
        {
            State = state;
        }

        public IValbeBexsResponseFrameState State { get; private set; }
    }
}
