/*
 * Code-behind for a CfgControl dialog that adds a permission. The internal constructor binds an
 * AddPermissionViewModel as DataContext and keeps its window name. Overrides supply that name, a
 * fixed 300x350 size and Cancel/Ok buttons, and send cancel and save to the view model's commands.
 */
using Calsavex.NIS.Client.Controls;
using System.Windows;

namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
    public partial class AddPermissionView : CfgControl
    {
        private string _windowName;
        public AddPermissionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the XAML content exists before the
        /// DataContext is set.
        /// </summary>
        internal AddPermissionView(AddPermissionViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            // Copied once here, so later changes to the view model's WindowName never reach the
            // window title; with the parameterless constructor it stays null.
            _windowName = viewModel.WindowName;
            DataContext = ViewModel;
        }

        internal AddPermissionViewModel ViewModel
        {
            get;
            private set;
        }

        public override string WindowName => _windowName;
        public override Size WindowSize => new Size(300, 350);
        public override EnumButtons WindowButtons => EnumButtons.Cancel | EnumButtons.Ok;

        internal override void OnCancel()
        {
            // A command whose CanExecute(null) is false makes cancel do nothing; null is the
            // command parameter in both calls.
            if (ViewModel.CancelCommand.CanExecute(null))
            {
                ViewModel.CancelCommand.Execute(null);
            }
        }

        internal override void OnSave()
        {
            if (ViewModel.SaveCommand.CanExecute(null))
            {
                ViewModel.SaveCommand.Execute(null);
            }
        }
    }
}
