/*
 * Edits a reaction that cancels a scenario trigger, chosen from a combo box of ActionTrigger
 * items. Reading NewCommandReaction copies the chosen trigger's Id and Name into a cached
 * CancelTriggerReaction. It then passes that object through the nested controlCommandReaction and
 * returns what comes back. Setting it selects the matching item by name, then loads the nested
 * control and calls SetControls on it.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для CancelReactionControl.xaml
    /// </summary>
    public partial class CancelReactionControl : UserControl, INewCommandReaction
    {
        /// <summary>
        /// Cached reaction, reused across reads so that fields not shown in this control are kept
        /// between calls; it stays null until the setter or the first read.
        /// </summary>
        private CancelTriggerReaction triggerCommand = null;

        public CancelReactionControl(List<ActionTrigger> triggers)
        {
            InitializeComponent();

            nCBReaction.Title = Translation.dictionary.Instance["Scenario"];

            foreach (ActionTrigger at in triggers)
            {
                nCBReaction.Items.Add(at);
            }
        }
        /// <summary>
        /// The chained constructor fills the combo box first, so the setter can find the item to
        /// select.
        /// </summary>
        public CancelReactionControl(CommandReaction cr, List<ActionTrigger> triggers): this(triggers)
        {
            NewCommandReaction = cr;
        }

        public CommandReaction NewCommandReaction
        {
            get
            {
                if (triggerCommand == null)
                {
                    triggerCommand = new CancelTriggerReaction();
                }

                // With nothing selected, the previous TriggerId and TriggerName are kept, or the
                // defaults for a newly created reaction.
                if (nCBReaction.SelectedValue is ActionTrigger)
                {
                    triggerCommand.TriggerId = ((ActionTrigger)nCBReaction.SelectedValue).Id;
                    triggerCommand.TriggerName = ((ActionTrigger)nCBReaction.SelectedValue).Name;
                }

                // The nested control takes the object and fills in its own part; whatever it
                // returns becomes the cached reaction, or null if it is not a
                // CancelTriggerReaction.
                controlCommandReaction.NewCommandReaction = triggerCommand;
                triggerCommand = controlCommandReaction.NewCommandReaction as CancelTriggerReaction;
                return triggerCommand;
            }

            set
            {
                triggerCommand = value as CancelTriggerReaction;

                // The item is matched by TriggerName, not by Id.
                NComboBox.SelectItem(nCBReaction, triggerCommand.TriggerName);

                controlCommandReaction.NewCommandReaction = triggerCommand;
                controlCommandReaction.SetControls();
            }
        }

        /// <summary>
        /// True while no item is selected, that is, while SelectedIndex is -1.
        /// </summary>
        public bool IsReactoionEmpty()
        {
            bool ret = true;

            if (nCBReaction.SelectedIndex > -1)
            {
                ret = false;
            }

            return ret;
        }
    }
}
