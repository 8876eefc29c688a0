/*
 * Code-behind for a filter panel whose devi control lists devices with a search bar and
 * check/uncheck-all. If the DataContext is a FilterWindowViewModel at load time, each click in
 * devi re-syncs the view model's device adapters with its checked objects and rebuilds the log
 * types. Mouse-wheel input over devi is passed up to the parent element.
 */
using Calsavex.NIS.Client.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для FilterWindow.xaml
    /// </summary>
    public partial class FilterWindow : UserControl
    {
        public FilterWindow()
        {
            InitializeComponent();
            this.Loaded += FilterWindow_Loaded;
            this.devi.PreviewMouseWheel += element_PreviewMouseWheel;
            this.devi.HasSearchBar = true;
            this.devi.SetHasCheckUncheckAll(true);
            this.DataContextChanged += FilterWindow_DataContextChanged;
        }

        private void FilterWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void FilterWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is FilterWindowViewModel)
            {
                this.devi.AfterClickedElement += this.OnElementsClicked;
            }
        }

        public void OnElementsClicked(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                FilterWindowViewModel viewModel = this.DataContext as FilterWindowViewModel;

                if (viewModel != null)
                {
                    var objects = viewModel.GetCheckedObjects();

                    // Each adapter's IsChecked is set to whether its element Id appears among the
                    // checked objects, so adapters that were checked earlier are cleared too.
                    foreach(var adapter in viewModel.deviceAdapters)
                    {
                        if(objects.Exists(a => a.Id == adapter.Element.Id) == true)
                        {
                            adapter.IsChecked = true;
                        }
                        else
                        {
                            adapter.IsChecked = false;
                        }
                    }
                    viewModel.RecreateLogTypes();
                }
            }
        }

        private void element_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                // Marking the original event handled stops devi from scrolling, and a fresh
                // MouseWheelEvent raised on the parent lets the enclosing container scroll
                // instead. Expects sender to be a Control with a UIElement parent.
                e.Handled = true;

                MouseWheelEventArgs eventArgs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                eventArgs.RoutedEvent = MouseWheelEvent;
                eventArgs.Source = sender;

                UIElement parent = ((Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArgs);
            }
        }
    }
}
