/*
 * Code-behind for the console control: it creates the view model, routes Enter to RunCommand and
 * Up/Down to history navigation, and scrolls the output to the bottom after each key. Unloading
 * releases the view model's console from the registry. A later Loaded builds a new view model with
 * a new console, so earlier output and history are not kept.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UserControl = System.Windows.Controls.UserControl;

namespace Calsavex.NIS.Client.NConsole
{
    /// <summary>
    /// Interaction logic for NConsoleView.xaml
    /// </summary>
    public partial class NConsoleView : UserControl
    {
        public NConsoleViewModel ViewModel { get; set; }

        /// <summary>
        /// Set by Unloaded so that the next Loaded knows the console has left the registry.
        /// </summary>
        private bool _released;

        public NConsoleView()
        {
            InitializeComponent();
            ViewModel = new NConsoleViewModel();
            DataContext = ViewModel;
        }

        private void InputBlock_KeyDown_1(object sender, KeyEventArgs e)
        {
            
        }

        private void AdjustNConsole()
        {
            Scroller.ScrollToBottom();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.ReleaseInstanceNConsole();
            _released = true;
        }

        private void InputBlock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                ViewModel.RunCommand();
            }
            else if (e.Key == Key.Tab)
            {
            }
            else if (e.Key == Key.Up)
            {
                // The returned history line replaces whatever is currently typed.
                ViewModel.ConsoleInput = ViewModel.GetPrevoiusUserInput();
            }
            else if (e.Key == Key.Down)
            {
                ViewModel.ConsoleInput = ViewModel.GetNextUserInput();
            } 
            // Runs after every key seen here, including keys that change nothing.
            AdjustNConsole();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_released)
            {
                // A released view model is out of the registry; a new one registers again.
                ViewModel = new NConsoleViewModel();
                DataContext = ViewModel;
                _released = false;
            }
        }
    }
}
