/*
 * Hosts the virtual variables editor in a configuration window and hands all work to a
 * ConfigVariablesViewModel set as the DataContext. The host window's Ok, Cancel and Refresh
 * actions and the Delete command binding each call the matching command or method on that view
 * model. The view keeps no fields of its own.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Calsavex.NIS.Client;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ConfigVariables.xaml
    /// </summary>
    public partial class ConfigVariables : CfgControlWithSimpleValidation
    {
        public override string WindowName
        {
            get
            {
                return dictionary.Instance["Virtual variables"];
            }
        }

        public override Size WindowSize
        {
            get { return new Size(800, 650); }
        }

        public override EnumButtons WindowButtons
        {
            get { return EnumButtons.Cancel | EnumButtons.Ok | EnumButtons.Refresh; }
        }

        public ConfigVariables()
        {
            InitializeComponent();
            ViewModel = new ConfigVariablesViewModel(this);
            DataContext = ViewModel;
        }

        /// <summary>
        /// Starts the view model from a given variable list, passing null as the second argument.
        /// </summary>
        public ConfigVariables(List<NumericVariableBase> variables)
        {
            InitializeComponent();
            ViewModel = new ConfigVariablesViewModel(variables, null, this);
            DataContext = ViewModel;
        }

        private void DeleteCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled exactly when the view model's RemoveCommand can run; setting
            // Handled stops the query from travelling further up the element tree.
            e.CanExecute = (ViewModel as ConfigVariablesViewModel).RemoveCommand.CanExecute(null);
            e.Handled = true;
        }

        private void DeleteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (ViewModel as ConfigVariablesViewModel).RemoveCommand.Execute(null);
        }

        internal override void OnCancel()
        {
            (ViewModel as ConfigVariablesViewModel).CancelCommand.Execute(null);
        }

        internal override void OnSave()
        {
            // Saving runs only if SaveCommand allows it; otherwise OnSave does nothing.
            if ((ViewModel as ConfigVariablesViewModel).SaveCommand.CanExecute(null))
            {
                (ViewModel as ConfigVariablesViewModel).SaveCommand.Execute(null);
            }
        }

        /// <summary>
        /// Refresh is delegated to the view model, which reloads the data the window shows.
        /// </summary>
        internal override void OnRefresh()
        {
            (ViewModel as ConfigVariablesViewModel).Refresh();
        }

    }
}
