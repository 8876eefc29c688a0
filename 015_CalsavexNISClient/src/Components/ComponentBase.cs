/*
 * Wraps a named entity as a bindable item and exposes its Name, so the entity can be read and
 * renamed through the wrapper.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Client.Components
{
    internal class ComponentBase<T> : BindableBase, INameable where T : INameable
    {
        private T _component;

        public ComponentBase()
        { }

        public ComponentBase(T component)
        {
            Component = component;
        }

        public T Component 
        {
            get { return _component; }
            set { SetProperty(ref _component, value);}
        }

        public string Name
        {
            get { return Component.Name; }
            // Renames the wrapped entity and raises a change for Name only when the value differs.
            // Component must be set first, because both the getter and the setter read
            // Component.Name.
            set
            {
                if (Component.Name != value)
                {
                    T component = Component;
                    component.Name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }
    }
}
