/*
 * Routes key presses and double-clicks on the persons, cards and categories elements to commands
 * on the AssaAbloyPermissionViewModel held in DataContext. Each handler casts DataContext and does
 * nothing if the cast fails. It runs a command only after CanExecute(null) returns true, so the
 * view model's own state decides whether the action applies. The parameterless constructor leaves
 * DataContext to whoever creates the control; the other constructor builds the view model from an
 * AssaServer.
 */
using System.Windows.Controls;
using System.Windows.Input;

using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    public partial class AssaAbloyPermissionControl : UserControl
    {
        public AssaAbloyPermissionControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML content exists before the view model
        /// is assigned as DataContext.
        /// </summary>
        public AssaAbloyPermissionControl(AssaServer assaServer) : this()
        {
            DataContext = new AssaAbloyPermissionViewModel(assaServer);
        }

        #region Event Handlers

        /// <summary>
        /// None of these handlers sets e.Handled, so the key or click keeps routing to the element
        /// even after a command has run.
        /// </summary>
        private void Persons_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var viewModel = DataContext as AssaAbloyPermissionViewModel;

            if (viewModel != null
             && e.Key == Key.Delete
             && viewModel.RemovePersonCommand.CanExecute(null))
            {
                viewModel.RemovePersonCommand.Execute(null);
            }
        }
        /// <summary>
        /// Double-click here and Return in Cards_PreviewKeyDown both reach the same
        /// EditCardCommand.
        /// </summary>
        private void Cards_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as AssaAbloyPermissionViewModel;

            if (viewModel != null && viewModel.EditCardCommand.CanExecute(null))
            {
                viewModel.EditCardCommand.Execute(null);
            }
        }
        private void Cards_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var viewModel = DataContext as AssaAbloyPermissionViewModel;

            if (viewModel != null)
            {
                // Return edits and Delete removes; any other key falls through untouched.
                if (e.Key == Key.Return)
                {
                    if (viewModel.EditCardCommand.CanExecute(null))
                    {
                        viewModel.EditCardCommand.Execute(null);
                    }
                }
                else if (e.Key == Key.Delete)
                {
                    if (viewModel.RemoveCardCommand.CanExecute(null))
                    {
                        viewModel.RemoveCardCommand.Execute(null);
                    }
                }
            }
        }
        /// <summary>
        /// Mirrors the cards handlers, using the category edit and remove commands instead.
        /// </summary>
        private void Categories_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as AssaAbloyPermissionViewModel;

            if (viewModel != null && viewModel.EditCategoryCommand.CanExecute(null))
            {
                viewModel.EditCategoryCommand.Execute(null);
            }
        }
        private void Categories_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var viewModel = DataContext as AssaAbloyPermissionViewModel;

            if (viewModel != null)
            {
                if (e.Key == Key.Return)
                {
                    if (viewModel.EditCategoryCommand.CanExecute(null))
                    {
                        viewModel.EditCategoryCommand.Execute(null);
                    }
                }
                else if (e.Key == Key.Delete)
                {
                    if (viewModel.RemoveCategoryCommand.CanExecute(null))
                    {
                        viewModel.RemoveCategoryCommand.Execute(null);
                    }
                }
            }
        }

        #endregion
    }
}
