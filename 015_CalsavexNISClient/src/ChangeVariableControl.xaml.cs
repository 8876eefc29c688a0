/*
 * Edits a reaction that changes a numeric variable, passing all the work to
 * ChangeVariableControlViewModel. The view model gets the variable list and the nested
 * commandReactionControl, and it can also get an existing reaction. It is also set as DataContext,
 * so the XAML bindings and NewCommandReaction both use the same VariableReaction.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для ChangeVariableControl.xaml
    /// </summary>
    public partial class ChangeVariableControl : UserControl, INewCommandReaction
    {
        public ChangeVariableControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent runs first through this(), so commandReactionControl exists before
        /// the view model is given it.
        /// </summary>
        public ChangeVariableControl(List<NumericVariableBase> variables) : this()
        {
            ViewModel = new ChangeVariableControlViewModel(variables, commandReactionControl);
            DataContext = ViewModel;
        }

        public ChangeVariableControl(CommandReaction commandReaction, List<NumericVariableBase> variables) : this()
        {
            ViewModel = new ChangeVariableControlViewModel(variables,
                commandReactionControl,
                commandReaction as VariableReactionBase);
            DataContext = ViewModel;
        }

        public CommandReaction NewCommandReaction
        {
            get
            {
                return ViewModel.VariableReaction;
            }

            set
            {
                // A value that is not a VariableReactionBase is stored as null.
                ViewModel.VariableReaction = value as VariableReactionBase;
            }
        }

        /// <summary>
        /// Set only by the constructors that take a variable list; after the parameterless
        /// constructor it stays null.
        /// </summary>
        private ChangeVariableControlViewModel ViewModel { get; set; }
    }
}
