/*
 * A WPF control that edits a program-alarm command reaction. It gathers an application object
 * picked in a tree dialog, a message and a priority. The NewCommandReaction property copies these
 * between the UI and an AddProgramAlarmReaction and passes the reaction through the nested
 * controlCommandReaction. propagateAlarmPriority writes the chosen priority into the per-object
 * priority list held by MessagesSender.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Logs.Enum;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for AddProgramAlarmControl.xaml
    /// </summary>
    public partial class AddProgramAlarmControl : CustomControls.UserControlWithNotifyPropChanged, INewCommandReaction
    {
        private AppObject _appObj;
        /// <summary>
        /// When nothing is set, the getter returns a new placeholder named with the translated
        /// "Choose" text and does not store it, so _appObj stays null until a real object is
        /// assigned.
        /// </summary>
        public AppObject AppObj { get { if (this._appObj == null) return new AppObject(Translation.dictionary.Instance["Choose"]); else return this._appObj; } set { this._appObj = value; this.OnPropertyChanged(nameof(AppObj)); } }

        /// <summary>
        /// Keeps the tree item from the last picker dialog, so reopening the picker starts from the
        /// previous choice.
        /// </summary>
        private TreeViewItem previouslySelectedTVI = null;

        private AddProgramAlarmReaction commandReaction;
        public CommandReaction NewCommandReaction
        {
            get
            {
                // The reaction is created once and reused; each read refreshes it with the current
                // text box and priority values.
                if (commandReaction == null)
                    commandReaction = new AddProgramAlarmReaction();
                commandReaction.Message = textBoxMessage.Text;
                commandReaction.Priority = controlSetPriority.nUpDownPriority.Text;
                commandReaction.AppObj = this.AppObj;
                controlCommandReaction.NewCommandReaction = commandReaction;
                // The nested control's value replaces the cached instance; the "as" cast yields
                // null if that value is not an AddProgramAlarmReaction.
                commandReaction = controlCommandReaction.NewCommandReaction as AddProgramAlarmReaction;
                return commandReaction;
            }
            set
            {
                commandReaction = value as AddProgramAlarmReaction;
                this.AppObj = commandReaction.AppObj;
                textBoxMessage.Text = commandReaction.Message;
                controlSetPriority.nUpDownPriority.Text = commandReaction.Priority;
                controlCommandReaction.NewCommandReaction = commandReaction;
                // SetControls runs after the assignment so the nested control shows the values of
                // the reaction it was just given.
                controlCommandReaction.SetControls();
            }
        }

        public AddProgramAlarmControl()
        {
            InitializeComponent();
            ElementTBlock.Content = Translation.dictionary.Instance["Element"];
            messageTB.Content = Translation.dictionary.Instance["Message"];
            // Bindings on appObjButton resolve against this control, so they update when AppObj
            // raises its change notification.
            this.appObjButton.DataContext = this;
        }

        public AddProgramAlarmControl(Common.CommandReaction cr) : this()
        {
            // The chained constructor has already run InitializeComponent, so the named controls
            // exist before the setter fills them.
            NewCommandReaction = cr;
        }

        public bool IsElementNotChoose()
        {
            // True while the placeholder is shown, that is, while the name equals the translated
            // "Choose" text.
            if (this.AppObj.Name == Translation.dictionary.Instance["Choose"] || this.AppObj == null || this.AppObj == null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        private void appObjButton_Click(object sender, RoutedEventArgs e)
        {
            List<System.Windows.Controls.TreeViewItem> items = new List<System.Windows.Controls.TreeViewItem>();
            if (previouslySelectedTVI == null)
            {
                this.previouslySelectedTVI = new TreeViewItem();
                // On the first open, the current AppObj (possibly the placeholder) is wrapped in a
                // tree node so the dialog has a starting item.
                previouslySelectedTVI.DataContext = new TreeNode<AppObjectNode>(new AppObjectNode(AppObj, false, null));
            }
            items.Add(previouslySelectedTVI);
            (new Actions.AppObjectsTreePage(ref items) as Actions.AppObjectsTreePage).ShowDialog();
            // The dialog receives the list by ref, and element 0 is read back as the user's
            // selection.
            previouslySelectedTVI = items[0];
            if (this.previouslySelectedTVI != null)
                AppObj = ((TreeNode<AppObjectNode>)previouslySelectedTVI.DataContext).Value.AppObject;
        }

        public void propagateAlarmPriority()
        {
            // Reads _appObj rather than AppObj, so the "Choose" placeholder is never saved.
            if (this.controlSetPriority != null)
                if (this.controlSetPriority.nUpDownPriority.Text != null && this._appObj != null)
                {
                    var list = MessagesSender.Instance.GetAppObjPriorities();
                    foreach (var item in list)
                    {
                        if (item.ElementID == this._appObj.Id)
                        {
                            // If this object already has an AlarmProgram entry, only its priority
                            // is overwritten, and the whole list is saved.
                            LogPriority alarmPriority = item.ElementPriorities.Where(xx => xx.Ltype == LogType.AlarmProgram).FirstOrDefault();
                            if (alarmPriority != null)
                            {
                                alarmPriority.Priority = this.controlSetPriority.nUpDownPriority.Text;
                                MessagesSender.Instance.SaveAppObjPriorites(list);
                                return;
                            }
                        }
                    }
                    // Otherwise a new entry covers every possible log type. For example, with
                    // AlarmProgram plus one other type and priority text "2", it holds
                    // (AlarmProgram, "2") and (other, "5").
                    IEnumerable<LogType> logTypes = this._appObj.PossibleLogTypes;
                    List<LogPriority> priorities = new List<LogPriority>();

                    foreach (var item in logTypes)
                    {

                        if (item == LogType.AlarmProgram)
                            priorities.Add(new LogPriority(LogType.AlarmProgram, this.controlSetPriority.nUpDownPriority.Text));
                        else

                            priorities.Add(new LogPriority(item, "5"));

                    }
                    list.Add(new Common.ElementPriority(this._appObj.Id, priorities));
                    MessagesSender.Instance.SaveAppObjPriorites(list);
                }
        }
    }
}
