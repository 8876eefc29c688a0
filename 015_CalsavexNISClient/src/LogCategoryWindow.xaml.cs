/*
 * A user control that resets its search box each time it is loaded. It also forwards mouse-wheel
 * input from inner elements to their parent, so an enclosing container can scroll.
 */
using Calsavex.NIS.Client;
using Calsavex.NIS.Client.Controls;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for LogCategoryWindow.xaml
    /// </summary>
    public partial class LogCategoryWindow : UserControl
    {
        public LogCategoryWindow()
        {
            InitializeComponent();
            this.Loaded += LogCategoryWindow_Loaded;

        }

        private void LogCategoryWindow_Loaded(object sender, RoutedEventArgs e)
        {
            logTypeSearchBox.ClearSearch();
        }

        private void element_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

            // Marking the preview as handled stops the inner element from using the wheel. A fresh
            // MouseWheel event with the same delta is then raised on the sender's parent. This
            // requires the sender to be a Control whose parent is a UIElement.
            if (!e.Handled)
            {
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArg.RoutedEvent = MouseWheelEvent;
                eventArg.Source = sender;
                var parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }
    }
}
