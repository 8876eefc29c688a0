/*
 * Lets the user pick one numeric variable from the list returned by the client's MessagesSender
 * and stores its id in a GenerateVirtualVariableLog reaction. Reading NewCommandReaction creates
 * the reaction if needed and writes CheckedVariableId into it. Assigning a reaction reads its
 * VariableId back and looks the variable up in Variables, leaving checkedVariable null when no id
 * matches.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Collections;
namespace Calsavex.NIS.Client.Actions
{
    /// <summary>
    /// Interaction logic for VirtualVariableLogControl.xaml
    /// </summary>
    public partial class VirtualVariableLogControl : UserControl, INewCommandReaction
    {

        public VirtualVariableLogControl()
        {
            InitializeComponent();

            DataContext = this;

            Initialize();
        }

        /// <summary>
        /// Chains to the parameterless constructor so Variables is filled before the setter
        /// searches it.
        /// </summary>
        public VirtualVariableLogControl(CommandReaction cr) : this()
        {
            NewCommandReaction = cr;
        }

        public long CheckedVariableId { get; set; }

        /// <summary>
        /// Setting this keeps CheckedVariableId in step with the chosen variable.
        /// </summary>
        public NumericVariableBase CheckedVariable
        {
            get => checkedVariable;
            set
            {
                checkedVariable = value;
                CheckedVariableId = value.Id;
            }
        }

        /// <summary>
        /// A null result from GetVariables leaves Variables empty.
        /// </summary>
        private void Initialize()
        {
            Variables = new ObservableCollection<NumericVariableBase>();
            var variables = Calsavex.NIS.Common.ClientSide.MessagesSender.Instance.GetVariables();
            if (variables != null)
            {
                foreach (var variable in variables)
                {
                    Variables.Add(variable);
                }
            }
        }

        public ObservableCollection<NumericVariableBase> Variables { get; private set; }

        public CommandReaction NewCommandReaction
        {
            get
            {
                if (commandReaction == null)
                {
                    commandReaction = new GenerateVirtualVariableLog();
                }
                commandReaction.VariableId = CheckedVariableId;
                return commandReaction;
            }
            set
            {
                commandReaction = value as GenerateVirtualVariableLog;
                CheckedVariableId = commandReaction.VariableId;
                checkedVariable = Variables.FirstOrDefault(v => v.Id == CheckedVariableId);
            }
        }

        private GenerateVirtualVariableLog commandReaction;
        private NumericVariableBase checkedVariable;
    }
}
