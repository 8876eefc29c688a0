/*
 * Adds a bubbling AfterClick routed event to a CheckBox.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Common.Controls
{
    public class MyCheckBox : CheckBox
    {
        public static readonly RoutedEvent AfterClickEvent =
            EventManager.RegisterRoutedEvent("AfterClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MyCheckBox));

        public event RoutedEventHandler AfterClick
        {
            add { AddHandler(AfterClickEvent, value); }
            remove { RemoveHandler(AfterClickEvent, value); }
        }

        private void RaiseAfterClickEvent()
        {
            var newEventArgs = new RoutedEventArgs(MyCheckBox.AfterClickEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// The base OnClick toggles the check state and raises Click first. AfterClick handlers
        /// therefore see the new IsChecked value and run after any Click handlers.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            this.RaiseAfterClickEvent();
        }
    }
}
