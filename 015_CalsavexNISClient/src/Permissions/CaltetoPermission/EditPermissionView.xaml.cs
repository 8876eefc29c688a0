/*
 * Code-behind for a CfgControl dialog that edits a permission. It binds an EditPermissionViewModel
 * as DataContext and uses a translated Edit title, a fixed 420x300 size and Cancel/Ok buttons.
 * Cancel and save go to the view model's commands.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Permissions.CaltetoPermission;
using System.Windows;
using Translation;

namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
    public partial class EditPermissionView : CfgControl
    {
        public EditPermissionView()
        {
            InitializeComponent();
        }

        internal EditPermissionView(EditPermissionViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            DataContext = ViewModel;
        }
        internal EditPermissionViewModel ViewModel
        {
            get;
            private set;
        }

        /// <summary>
        /// The title comes from the shared Texts resource, not from the view model, so it is the
        /// same for every edit.
        /// </summary>
        public override string WindowName => Texts.Edit;
        public override Size WindowSize => new Size(420, 300);
        public override EnumButtons WindowButtons => EnumButtons.Cancel|EnumButtons.Ok;

        internal override void OnCancel()
        {
            if (ViewModel.CancelCommand.CanExecute(null))
            {
                ViewModel.CancelCommand.Execute(null);
            }
        }

        /// <summary>
        /// Save runs only when SaveCommand.CanExecute(null) is true; otherwise the call does
        /// nothing.
        /// </summary>
        internal override void OnSave()
        {
            if (ViewModel.SaveCommand.CanExecute(null))
            {
                ViewModel.SaveCommand.Execute(null);
            }
        }
    }
}
