/*
 * Edits a reaction that runs a scenario trigger, chosen from a combo box of ActionTrigger items.
 * The selection-change handler keeps selectedTrigger in step with the combo box, and the
 * NewCommandReaction getter reads from that field. The getter copies the trigger's Id and Name
 * into a cached ExecuteTriggerReaction, passes it through the nested controlCommandReaction and
 * returns the result. The setter selects the item whose Id matches, then loads the nested control
 * and calls SetControls. In the full constructor the combo box is filled before the setter runs.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    using System.Windows;

    /// <summary>
    /// Логика взаимодействия для ExecuteReactionCommandControl.xaml
    /// </summary>
    public partial class ExecuteReactionCommandControl : UserControl, INewCommandReaction
    {
        /// <summary>
        /// Cached reaction, kept between reads so that fields set by the nested control are not
        /// lost.
        /// </summary>
        private ExecuteTriggerReaction executeTrigger = null;
        /// <summary>
        /// Updated only by nComboBoxReactions_SelectionChanged; the getter relies on it matching
        /// the current selection.
        /// </summary>
        private ActionTrigger selectedTrigger;

        public ExecuteReactionCommandControl()
        {
            InitializeComponent();
        }

        public ExecuteReactionCommandControl(List<ActionTrigger> triggerList) : this()
        {
            nComboBoxReactions.Title = Translation.dictionary.Instance["Scenario"];

            FillCombobox(triggerList);
        }

        public ExecuteReactionCommandControl(CommandReaction cr, List<ActionTrigger> triggerList): this(triggerList)
        {
            NewCommandReaction = cr;
        }

        public CommandReaction NewCommandReaction
        {
            get
            {
                if (executeTrigger == null)
                {
                    executeTrigger = new ExecuteTriggerReaction();
                }

                // The check is on SelectedIndex, but the values are read from selectedTrigger.
                if (nComboBoxReactions.SelectedIndex > -1)
                {
                    executeTrigger.TriggerId = selectedTrigger.Id;
                    executeTrigger.TriggerName = selectedTrigger.Name;
                }

                controlCommandReaction.NewCommandReaction = executeTrigger;
                executeTrigger = controlCommandReaction.NewCommandReaction as ExecuteTriggerReaction;
                return executeTrigger;
            }

            set
            {
                executeTrigger = value as ExecuteTriggerReaction;

                // A TriggerId of 0 counts as no trigger, so the current selection is left as it
                // is.
                if (executeTrigger.TriggerId != 0)
                {
                    SelectTrigger(executeTrigger.TriggerId);
                }

                controlCommandReaction.NewCommandReaction = executeTrigger;
                controlCommandReaction.SetControls();
            }
        }

        /// <summary>
        /// Clearing first means calling this again replaces the items rather than adding
        /// duplicates.
        /// </summary>
        private void FillCombobox(List<ActionTrigger> triggerList)
        {
            nComboBoxReactions.Items.Clear();
            foreach (ActionTrigger at in triggerList)
            {
                nComboBoxReactions.Items.Add(at);
            }
        }

        /// <summary>
        /// Linear search where the first match wins. For example, with items of Id 5 and 9, id 9
        /// gives index 1, and id 7 gives -1, which clears the selection.
        /// </summary>
        private void SelectTrigger(long id)
        {
            int index = -1;
            for (int i = 0; i < nComboBoxReactions.Items.Count; i++)
            {
                if (((ActionTrigger)(nComboBoxReactions.Items[i])).Id == id)
                {
                    index = i;
                    break;
                }
            }
            nComboBoxReactions.SelectedIndex = index;
        }

        private void nComboBoxReactions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Becomes null when the selection is cleared.
            selectedTrigger = nComboBoxReactions.SelectedValue as ActionTrigger;
        }

        /// <summary>
        /// True while no item is selected.
        /// </summary>
        public bool IsReactionEmpty()
        {
            bool ret = true;

            if (nComboBoxReactions.SelectedIndex > -1)
            {
                ret = false;
            }

            return ret;
        }
    }
}
