using System;

namespace ZENRIREN.Core.Communication
{
    /// <summary>
    /// Carries one event read from the controller.
    /// </summary>
    public class ValbeBexEventEventArgs : EventArgs
    {
        public ValbeBexEventEventArgs(IValbeBexResponseFrameEvent @event)
        {
            Event = @event;
        }

        public IValbeBexResponseFrameEvent Event { get; private set; }
    }
}
