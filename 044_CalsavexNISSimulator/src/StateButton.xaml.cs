/*
 * Control that shows a seconds caption, carries a bindable StateValueDouble, and turns a click on
 * its inner button into its own bubbling Click routed event.
 */
using Calsavex.NIS.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Calsavex.NIS.Simulator
{
    /// <summary>
    /// Logique d'interaction pour StateButton.xaml
    /// </summary>
    public partial class StateButton : UserControl
    {
        public StateButton()
        {
            InitializeComponent();
            LabelSliderSec.Content = Translation.dictionary.Instance["seconds"];
        }
        /// <summary>
        /// Backed by StateValProperty, so it can be set through a binding or in XAML.
        /// </summary>
        public StateValueDouble StateVal
        {
            get { return (StateValueDouble)GetValue(StateValProperty); }
            set { SetValue(StateValProperty, value); }
        }

        public static readonly DependencyProperty StateValProperty = DependencyProperty.Register("StateVal", typeof(StateValueDouble), typeof(StateButton));


        /// <summary>
        /// Bubbling routed event, so ancestors of this control can handle Click without subscribing
        /// to it directly.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StateButton));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Raises Click from this control, so handlers see the StateButton as the source rather
        /// than the inner button.
        /// </summary>
        private void btOn_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent));
        }

    }
}
