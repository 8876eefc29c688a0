using Obvaria.Events;
using System;

namespace Obvaria.Interfaces
{
    /// <summary>
    /// Notifications an element raises: a state read back for one of its OIDs, and a change of its
    /// events.
    /// </summary>
    public interface INotifyStateAndElement
    {
        event EventHandler<ObvariaStateEvent> OnStateChanged;
        event EventHandler OnEventChanged;
    }
}
