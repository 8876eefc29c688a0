using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// An up and a down button that raise ClickUp and ClickDown.
    /// </summary>
    public partial class NUpDownSimple : UserControl
    {
        public static readonly RoutedEvent ClickUpEvent = EventManager.RegisterRoutedEvent(
            "ClickUp", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NUpDownSimple));

        public static readonly RoutedEvent ClickDownEvent = EventManager.RegisterRoutedEvent(
            "ClickDown", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NUpDownSimple));

        public NUpDownSimple()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler ClickUp
        {
            add { AddHandler(ClickUpEvent, value); }
            remove { RemoveHandler(ClickUpEvent, value); }
        }

        public event RoutedEventHandler ClickDown
        {
            add { AddHandler(ClickDownEvent, value); }
            remove { RemoveHandler(ClickDownEvent, value); }
        }

        private void buttonUp_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            RaiseEvent(new RoutedEventArgs(ClickUpEvent, this));
        }

        private void buttonDown_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            RaiseEvent(new RoutedEventArgs(ClickDownEvent, this));
        }
    }
}
