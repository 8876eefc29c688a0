// Plain stand-in for the event triggers of the XAML behaviours library (Microsoft.Xaml.Behaviors.Wpf),
// which is not served here: Interaction.Triggers on an element holds EventTriggers; an EventTrigger
// listens to the named event of that element and runs its actions, and InvokeCommandAction runs a
// command with its parameter. The collections are freezables, so bindings in the actions see the
// element's DataContext and names, as views write them.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        /// <summary>
        /// The element's triggers; made and attached on first use, its triggers attached as they are added.
        /// </summary>
        public static TriggerCollection GetTriggers(DependencyObject element)
        {
            var triggers = (TriggerCollection)element.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(element);
                element.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    public sealed class TriggerCollection : FreezableCollection<EventTrigger>
    {
        private readonly DependencyObject element;

        public TriggerCollection() { }

        internal TriggerCollection(DependencyObject element)
        {
            this.element = element;
            ((INotifyCollectionChanged)this).CollectionChanged += (sender, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (EventTrigger trigger in e.NewItems)
                    {
                        trigger.Attach(this.element);
                    }
                }
            };
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    public sealed class TriggerActionCollection : FreezableCollection<InvokeCommandAction>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }

    [ContentProperty("Actions")]
    public class EventTrigger : Freezable
    {
        public static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("Actions", typeof(TriggerActionCollection), typeof(EventTrigger));

        public EventTrigger()
        {
            SetValue(ActionsProperty, new TriggerActionCollection());
        }

        public string EventName { get; set; }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        /// <summary>
        /// Listens to the element's event of that name; its handler may take any event arguments.
        /// </summary>
        internal void Attach(DependencyObject element)
        {
            EventInfo eventInfo = element.GetType().GetEvent(EventName);
            if (eventInfo == null)
            {
                throw new ArgumentException($"{element.GetType().Name} has no event {EventName}.");
            }
            MethodInfo handler = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            eventInfo.AddEventHandler(element, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (InvokeCommandAction action in Actions)
            {
                action.Invoke();
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventTrigger();
        }
    }

    public class InvokeCommandAction : Freezable
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        internal void Invoke()
        {
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new InvokeCommandAction();
        }
    }
}
