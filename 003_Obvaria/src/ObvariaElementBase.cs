/*
 * Gives element classes a state-change event carrying ObvariaStateEvent, plus a plain EventHandler
 * event.
 */
using Obvaria.Events;
using Obvaria.Interfaces;
using System;

namespace Obvaria
{
    public class ObvariaElementBase : INotifyStateAndElement
    {
        public event EventHandler<ObvariaStateEvent> OnStateChanged;
        public event EventHandler OnEventChanged;
    }
}
