/*
 * Hosts an AddSaikPermisionViewModel in a fixed 300 by 350 dialog with OK and Cancel buttons. The
 * window title is copied from the view model's WindowName once, at construction. The dialog's save
 * and cancel hooks forward to the view model's commands, which handle navigation.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Permissions.Saik.SaikPermissions
{
    /// <summary>
    /// Interaction logic for SaikAddPermission.xaml
    /// </summary>
    public partial class SaikAddPermission : CfgControl
    {
        public SaikAddPermission()
        {
            InitializeComponent();
        }
        string windowName = "";
        /// <summary>
        /// WindowName is read here, so it must be set in the view model before this constructor
        /// runs, and later changes are not shown.
        /// </summary>
        internal SaikAddPermission(AddSaikPermisionViewModel vm) : this()
        {
            windowName = vm.WindowName;
            ViewModel = vm;
            DataContext = ViewModel;
        }
        internal AddSaikPermisionViewModel ViewModel { get; set; }

        public override string WindowName
        {
            get
            {
                return windowName;
            }
        }
        public override System.Windows.Size WindowSize
        {
            get
            {
                return new System.Windows.Size(300, 350);
            }
        }
        public override EnumButtons WindowButtons
        {
            get
            {
                return EnumButtons.Ok | EnumButtons.Cancel;
            }
        }
        internal override void OnCancel()
        {
            if (ViewModel.CancelCommand.CanExecute(null))
                ViewModel.CancelCommand.Execute(null);
        }
        internal override void OnSave()
        {
            if (ViewModel.SaveCommand.CanExecute(null))
                ViewModel.SaveCommand.Execute(null);
        }
    }
}
