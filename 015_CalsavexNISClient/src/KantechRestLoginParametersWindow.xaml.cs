/*
 * Edits Kantech REST login parameters in place and reports through DialogResult whether anything
 * changed. The constructor keeps a cloned snapshot as OldParams and binds the window to the
 * caller's own object, so edits land on it directly.
 */
using IntegrationsCommunication.REST.KantechCommunication;
using Calsavex.NIS.Common;
using System;
using System.Windows;

namespace Calsavex.NIS.Client {
    /// <summary>
    /// Kantech REST login parameters window
    /// </summary>
    public partial class KantechRestLoginParametersWindow : ToolWindowBase {
        public KantechRestLoginParametersWindow() {
            InitializeComponent();
        }

        public KantechRestLoginParametersWindow(KantechBaseRestParam parameters) : this() {
            NewParams = parameters;
            OldParams = Cloner.CloneObject(parameters);
            DataContext = NewParams;
        }

        public KantechBaseRestParam NewParams { get; private set; }
        public KantechBaseRestParam OldParams { get; private set; }

        private void buttonCancel_Click( object sender, RoutedEventArgs e ) {
            DoClose();
        }

        private void buttonSave_Click( object sender, RoutedEventArgs e ) {
            // True only when CompareTo finds the edited parameters differ from the snapshot, so
            // saving without changes reports false.
            DialogResult = OldParams.CompareTo( NewParams ) != 0;
        }
    }
}
