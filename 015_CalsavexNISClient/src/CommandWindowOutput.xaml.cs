/*
 * A modal dialog that collects restart behaviour for an output and writes it into the
 * EnableAfterRestartOrder passed to the constructor. The constructor binds the controls to the app
 * objects, clears both check boxes and limits the number box to the order's Min and Max range.
 * Handle then shows the dialog and copies the choices into the order only when it is confirmed.
 */
using CustomControls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows;

namespace Calsavex.NIS.Client {
    /// <summary>
    /// Interaction logic for CommandWindowOutput.xaml
    /// </summary>
    public partial class CommandWindowOutput : CommandWindow {
        private EnableAfterRestartOrder enableAfterRestart;
        private IEnumerable<AppObject> appObjs;
        public CommandWindowOutput( EnableAfterRestartOrder order, IEnumerable<AppObject> appObjects ) {
            InitializeComponent();
            enableAfterRestart = order;
            appObjs = appObjects;
            checkBoxAfterRestart.DataContext = appObjs;
            checkBoxKeepState.DataContext = appObjs;
            nUpDown.DataContext = appObjs;
            checkBoxAfterRestart.IsChecked = false;
            checkBoxKeepState.IsChecked = false;
            checkBoxAfterRestart.Content = Translation.dictionary.Instance["Set the output after restarting"];
            checkBoxKeepState.Content = Translation.dictionary.Instance["keepState"];
            nUpDown.Min = enableAfterRestart.Min;
            nUpDown.Max = enableAfterRestart.Max;
            nUpDown.Title = Translation.Texts.Value + " [s]";
        }

        /// <summary>
        /// Returns false and leaves the order untouched when the dialog is cancelled or closed. On
        /// confirmation a checked box sets Enable or Keep to 1, but an unchecked box leaves the
        /// field's earlier value, while Value is always overwritten from the number box.
        /// </summary>
        internal override bool Handle() {
            if( ShowDialog() == true ) {
                if( checkBoxAfterRestart.IsChecked == true )
                    enableAfterRestart.Enable = 1;
                if( checkBoxKeepState.IsChecked == true )
                    enableAfterRestart.Keep = 1;
                enableAfterRestart.Value = nUpDown.Value;
            } else {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog and makes ShowDialog in Handle return true.
        /// </summary>
        private void ButtonOK_Click( object sender, RoutedEventArgs e ) {
            DialogResult = true;
        }
    }
}
