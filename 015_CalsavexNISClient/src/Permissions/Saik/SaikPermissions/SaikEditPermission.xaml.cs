/*
 * Permission edit dialog: binds a view model as data context and keeps NoValidationError in step
 * with that view model's validation errors. It sends the dialog's OK and Cancel to the view
 * model's save and cancel commands. If either command throws, it logs the error, shows a
 * translated error message and closes the window.
 */
using Calsavex.NIS.Client.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Utilities;

namespace Calsavex.NIS.Client.Permissions.Saik.SaikPermissions
{
    public partial class SaikEditPermission : CfgControl
    {
        internal EditSaikPermissionViewModel ViewModel { get; private set; }

        public SaikEditPermission()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only this constructor sets ViewModel and subscribes to its error changes, so OnSave and
        /// OnCancel depend on it.
        /// </summary>
        internal SaikEditPermission(EditSaikPermissionViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            viewModel.ErrorsChanged += ViewModel_ErrorsChanged;
            DataContext = ViewModel;
        }

        private void ViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            // The flag is recomputed from HasAnyError on each change, so clearing one error leaves
            // it false while any other error remains.
            NoValidationError = !ViewModel.HasAnyError;
        }

        public override string WindowName => Translation.Texts.Edit;

        public override Size WindowSize => new Size(420, 450);

        public override EnumButtons WindowButtons => EnumButtons.Ok | EnumButtons.Cancel;

        internal override void OnCancel() 
        {
            try
            {
                // The command runs only when CanExecute allows it; otherwise the cancel does
                // nothing here.
                if (ViewModel.CancelCommand.CanExecute(null))
                {
                    ViewModel.CancelCommand.Execute(null);
                }
            }
            catch (Exception ex) 
            {
                LogsTools.AddErrorToFileWithInnerExceptions("saik edit error ", ex);
                MessageWindow.Show(Translation.dictionary.Instance["Error"], "");
                CloseWindow();
            }
        }

        internal override void OnSave()
        {
            try 
            {
                // The command runs only when CanExecute allows it; otherwise the save does nothing
                // here.
                if (ViewModel.SaveCommand.CanExecute(null))
                {
                    ViewModel.SaveCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("saik edit error ", ex);
                MessageWindow.Show(Translation.dictionary.Instance["Error"], "");
                CloseWindow();
            }
        }
    }
}
