// Plain stand-in for the behaviour base classes of the XAML behaviours library
// (Microsoft.Xaml.Behaviors.Wpf), which is not served here. A behaviour is attached to one
// element, which it keeps as AssociatedObject, and hooks its events in OnAttached and unhooks
// them in OnDetaching. Attach and Detach are called by whoever adds the behaviour to an element.
using System;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// A behaviour attached to one element.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;

        protected Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected DependencyObject AssociatedObjectBase { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObjectBase)
            {
                return;
            }
            if (AssociatedObjectBase != null)
            {
                throw new InvalidOperationException("The behavior is already attached to another element.");
            }
            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException($"The behavior can only be attached to a {associatedType.Name}.");
            }
            AssociatedObjectBase = dependencyObject;
            if (dependencyObject != null)
            {
                OnAttached();
            }
        }

        public void Detach()
        {
            if (AssociatedObjectBase == null)
            {
                return;
            }
            OnDetaching();
            AssociatedObjectBase = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// A behaviour attached to an element of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected T AssociatedObject => (T)AssociatedObjectBase;
    }
}
