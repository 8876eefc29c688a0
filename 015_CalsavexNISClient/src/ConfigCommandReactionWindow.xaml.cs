/*
 * Provides a dialog that creates or edits one command reaction. In creation mode the four-argument
 * constructor fills a combo box with localized command names, and picking one swaps a matching
 * editor control into the main stack panel. In edit mode EditReaction takes an existing reaction,
 * hides the combo box, builds the matching editor preloaded with that reaction and shows its type
 * in a label. NewReaction reads the result back from whichever editor is active, and DialogResult
 * holds OK or Cancel as set by OnSave or OnCancel. The trigger and variable lists given to the
 * constructor reach only the editors that need them.
 */
using Calsavex.NIS.Client.Actions;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Label = System.Windows.Controls.Label;
using UserControl = System.Windows.Controls.UserControl;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for  ConfigCommandReactionWindow.xaml
    /// </summary>
    public partial class ConfigCommandReactionWindow : CfgControlWithSimpleValidation, IDialogResult
    {
        #region Properties

        /// <summary>
        /// Depends on newCommand, which only the four-argument constructor sets; after the
        /// parameterless constructor it stays false, so the title is "Command".
        /// </summary>
        public override string WindowName
        {
            get
            {
                if (newCommand)
                    return Translation.dictionary.Instance["New command"];
                else
                    return Translation.dictionary.Instance["Command"];
            }
        }

        /// <summary>
        /// Width is 500 when IsNewClient is true and 360 otherwise; the 250 height is only a
        /// starting value, because SizeToContentProperty asks for height to follow content.
        /// </summary>
        public override Size WindowSize
        {
            get
            {
                if (!IsNewClient)
                    return new Size(360, 250);
                else
                    return new Size(500, 250);
            }
        }

        /// <summary>
        /// Only height follows content, so the window grows or shrinks vertically as editors of
        /// different sizes are swapped into the stack panel.
        /// </summary>
        public override SizeToContent SizeToContentProperty
        {
            get
            {
                return SizeToContent.Height;
            }
        }

        public override ResizeMode WindowResizeMode
        {
            get
            {
                return ResizeMode.CanResize;
            }
        }

        public override EnumButtons WindowButtons
        {
            get
            {
                return EnumButtons.Ok | EnumButtons.Cancel;
            }
        }

        /// <summary>
        /// Null until an editor is shown; otherwise reads, through INewCommandReaction, the
        /// reaction that the active editor builds from its inputs.
        /// </summary>
        public CommandReaction NewReaction
        {
            get
            {
                return selectedCommandControl != null ? (selectedCommandControl as INewCommandReaction).NewCommandReaction : null;
            }
        }
        /// <summary>
        /// Uses the Windows Forms DialogResult enum rather than WPF's nullable bool; OnSave sets OK
        /// and OnCancel sets Cancel.
        /// </summary>
        public DialogResult DialogResult { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// The trigger being configured; its Id is removed from the trigger lists given to the
        /// cancel and execute-scenario editors.
        /// </summary>
        private ActionTrigger sourceTrigger;
        /// <summary>
        /// Filtering is done on the result of CloneObject, not on this list itself.
        /// </summary>
        private List<ActionTrigger> triggerList;
        /// <summary>
        /// Passed to ChangeVariableControl in both the creation and the edit path.
        /// </summary>
        private List<NumericVariableBase> variableList;
        /// <summary>
        /// True puts the constructor in creation mode: the combo box is filled and its selection
        /// handler attached.
        /// </summary>
        private bool newCommand;

        /// <summary>
        /// The editor currently in stackPanelMain; null before any choice, or after a selection
        /// that matches no branch. Both NewReaction and validation read it.
        /// </summary>
        private UserControl selectedCommandControl;

        /// <summary>
        /// Localized names are looked up once per window; the selection handler compares the
        /// combo's selected string with these fields by equality, so FillCommandTypeList and the
        /// handler must use the same fields. EditReaction also copies them into LblType.
        /// </summary>
        private string sSMS = Translation.dictionary.Instance["Send an SMS"];
        private string sEMail = Translation.dictionary.Instance["Send an E-mail"];
        private string sDeviceCommand = Translation.dictionary.Instance["Execute device command"];
        private string sExecuteOrder = Translation.dictionary.Instance["ExecuteOrder"];
        private string sAppCommand = Translation.dictionary.Instance["Execute application command"];
        private string sAddAlarmCommand = Translation.dictionary.Instance["Generate alarm"];
        private string sAddProgramAlarmCommand = Translation.dictionary.Instance["Generate program alarm"];
        private string sCancelReactionCommand = Translation.dictionary.Instance["Cancel reaction"];
        private string sVirtualZone = Translation.dictionary.Instance["Change virtual zone template"];
        private string sChangeElementLayer = Translation.dictionary.Instance["Change layer element"];
        private string sChangeElementOpacity = Translation.dictionary.Instance["Change opacity element"];
        private string sExecuteReaction = Translation.dictionary.Instance["ExecuteReaction"];
        private string sGenerateRaport = Translation.dictionary.Instance["Generate report"];
        private string sCancelTrigger = Translation.dictionary.Instance["Cancel scenario commands"];
        private string sExecuteTrigger = Translation.dictionary.Instance["Execute scenario"];
        private string sChangeVariable = Translation.dictionary.Instance["Change variable value"];
        private string sCommitAlarm = Translation.dictionary.Instance["To commit alarm"];
        private string sTemperatureLog = Translation.dictionary.Instance["Measurement"];
        private string sVirtualVariableLog = Translation.dictionary.Instance["Counter"];
        private string sBackup = Translation.dictionary.Instance["Create backup"];


        #endregion


        /// <summary>
        /// ViewModel must be created before Validations runs, since Validations writes
        /// ViewModel.Validate; at this point no editor exists, so IsValid receives null.
        /// </summary>
        public ConfigCommandReactionWindow() : base()
        {
            InitializeComponent();
            ViewModel = new SimpleViewModelWithValidation();
            Validations();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the XAML controls and the view model
        /// exist before the labels are changed here.
        /// </summary>
        public ConfigCommandReactionWindow(List<ActionTrigger> triggerList, ActionTrigger sourceTrigger, List<NumericVariableBase> variableList, bool newCommand = true) : this()
        {
            this.newCommand = newCommand;
            this.triggerList = triggerList;
            this.sourceTrigger = sourceTrigger;
            this.variableList = variableList;
            if (newCommand)
            {
                // Creation mode hides LblType and leaves CBType as the only way to pick a type.
                labelType.Content = Translation.dictionary.Instance["New command type:"];
                LblType.Visibility = Visibility.Collapsed;
                // Attached before the list is filled, so every later user selection builds an
                // editor.
                CBType.SelectionChanged +=
                    new System.Windows.Controls.SelectionChangedEventHandler(comboBoxDevices_SelectionChanged);

                FillCommandTypeList();
            }
            else
            {
                // Edit mode creates no editor here; EditReaction is the path that adds one and
                // collapses CBType.
                String s = Translation.dictionary.Instance["EditingCommand"];
                labelType.Content = s + ":";
            }
        }

        /// <summary>
        /// Re-evaluates validity whenever a subscribed change event fires; taking EventArgs lets it
        /// match handlers with plain event signatures.
        /// </summary>
        private void PropertyChanged(object sender, EventArgs e)
        {
            Validations();
        }

        /// <summary>
        /// Marks the dialog as accepted. For a program alarm editor, propagateAlarmPriority runs
        /// only when IsElementNotChoose returns false; no other editor type needs an extra step
        /// here.
        /// </summary>
        internal override void OnSave()
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            if (selectedCommandControl is AddProgramAlarmControl)
            {
                AddProgramAlarmControl selectedCommandControlAlarmprogram = selectedCommandControl as AddProgramAlarmControl;
                if (selectedCommandControlAlarmprogram.IsElementNotChoose()==false)
                { selectedCommandControlAlarmprogram.propagateAlarmPriority(); }
            }
        }

        internal override void OnCancel()
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        /// <summary>
        /// Stores in the view model whether the current editor, possibly null, passes
        /// CommandReactionWindowValidation.
        /// </summary>
        private void Validations()
        {
            ViewModel.Validate= CommandReactionWindowValidation.IsValid(selectedCommandControl);
        }

        /// <summary>
        /// The order of these calls is the order shown in the dropdown; each of the eighteen names
        /// has a matching branch in comboBoxDevices_SelectionChanged.
        /// </summary>
        private void FillCommandTypeList()
        {
            CBType.Items.Add(sAppCommand);
            CBType.Items.Add(sSMS);
            CBType.Items.Add(sEMail);
            CBType.Items.Add(sDeviceCommand);
            CBType.Items.Add(sExecuteOrder);
            CBType.Items.Add(sAddAlarmCommand);
            CBType.Items.Add(sAddProgramAlarmCommand);
            CBType.Items.Add(sVirtualZone);
            CBType.Items.Add(sChangeElementLayer);
            CBType.Items.Add(sChangeElementOpacity);
            CBType.Items.Add(sGenerateRaport);
            CBType.Items.Add(sCancelTrigger);
            CBType.Items.Add(sExecuteTrigger);
            CBType.Items.Add(sChangeVariable);
            CBType.Items.Add(sCommitAlarm);
            CBType.Items.Add(sTemperatureLog);
            CBType.Items.Add(sVirtualVariableLog);
            CBType.Items.Add(sBackup);
            
        }

        /// <summary>
        /// Removes the previous editor first, so the panel holds at most one editor at a time.
        /// </summary>
        private void comboBoxDevices_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (selectedCommandControl != null)
                stackPanelMain.Children.Remove(selectedCommandControl);

            // Reset so that a selection matching no branch leaves no editor and NewReaction
            // returns null.
            selectedCommandControl = null;
            // With plain string items, SelectedValue is the item string itself, which is what the
            // comparisons below expect.
            String s = CBType.SelectedValue as String;
            if (s == sSMS)
                selectedCommandControl = new SMSCommandControl();
            else if (s == sEMail)
                selectedCommandControl = new EmailCommandControl();
            else if (s == sDeviceCommand)
                selectedCommandControl = new DeviceCommandControl();
            else if (s == sExecuteOrder)
                selectedCommandControl = new ExecuteOrderCommandControl();
            else if (s == sAppCommand)
                selectedCommandControl = new AppCommandControl(true);
            else if (s == sAddAlarmCommand)
                selectedCommandControl = new AddAlarmControl();
            else if (s == sAddProgramAlarmCommand)
                selectedCommandControl = new AddProgramAlarmControl();
            else if (s == sCancelTrigger)
            {
                // Keeps the scenario from being offered as a target of its own cancel command.
                // Example: triggers with Ids 1, 2 and 3 and a source Id of 2 give the editor
                // triggers 1 and 3.
                var tempList = this.triggerList.CloneObject();
                tempList.RemoveAll((t) => t.Id == sourceTrigger.Id);
                selectedCommandControl = new CancelReactionControl(tempList);
            }
            else if (s == sVirtualZone)
                selectedCommandControl = new VirtualZoneCommandControl();
            else if (s == sExecuteTrigger)
            {
                var tempList = this.triggerList.CloneObject();
                // Also drops triggers whose AllowsManualExecution returns false. Example: Ids 1, 2
                // and 3, source Id 1, and trigger 3 not allowing manual execution leave only
                // trigger 2.
                tempList.RemoveAll((t) => t.Id == sourceTrigger.Id || !t.AllowsManualExecution());
                selectedCommandControl = new ExecuteReactionCommandControl(tempList);
            }
            else if (s == sGenerateRaport)
                selectedCommandControl = new GenerateRaportCommandControl() { ConfigurationMenuParent = this.ConfigurationMenuParent };
            else if (s == sChangeVariable)
                selectedCommandControl = new ChangeVariableControl(variableList);
            else if (s == sCommitAlarm)
                selectedCommandControl = new AlarmCommitCommandControl();
            else if (s == sTemperatureLog)
                selectedCommandControl = new TemperatureLogControl();
            else if (s == sChangeElementLayer)
                selectedCommandControl = new ChangeElementLayerCommandControl();
            else if (s == sChangeElementOpacity)
                selectedCommandControl = new ChangeElementOpacityCommandControl();
            else if (s == sBackup)
                selectedCommandControl = new CreateBackupAction();
            else if (s == sVirtualVariableLog)
                selectedCommandControl = new VirtualVariableLogControl();


            // An editor is added only when a branch matched; top alignment keeps it pinned to the
            // top of the stack panel as the window height changes.
            if (selectedCommandControl != null)
            {
                stackPanelMain.Children.Add(selectedCommandControl);
                selectedCommandControl.VerticalAlignment = VerticalAlignment.Top;
            }
        }

        /// <summary>
        /// Chooses the editor by the runtime type of cr, checking in the order written, so the
        /// first matching type wins. Needs the lists from the four-argument constructor for the
        /// cancel, execute-scenario and variable branches. If no type matches, no editor is added
        /// and the label stays empty.
        /// </summary>
        public void EditReaction(CommandReaction cr)
        {
            CBType.Visibility = Visibility.Collapsed;
            // Stays empty when no branch matches, which leaves LblType blank.
            string sCommandType = "";
            if (cr is SendSMSReaction)
            {
                sCommandType = sSMS;
                selectedCommandControl = new SMSCommandControl(cr);
            }
            else if (cr is SendMailReaction)
            {
                sCommandType = sEMail;
                selectedCommandControl = new EmailCommandControl(cr);
            }
            else if (cr is AppObjectCommandReaction)
            {
                sCommandType = sDeviceCommand;
                selectedCommandControl = new DeviceCommandControl(cr);
            }
            else if (cr is ApplicationReaction)
            {
                sCommandType = sAppCommand;
                selectedCommandControl = new AppCommandControl(cr);
            }
            else if (cr is AddAlarmReaction)
            {
                sCommandType = sAddAlarmCommand;
                selectedCommandControl = new AddAlarmControl(cr);
            }
            else if (cr is AddProgramAlarmReaction)
            {
                sCommandType = sAddProgramAlarmCommand;
                selectedCommandControl = new AddProgramAlarmControl(cr);
            }
            else if (cr is CancelTriggerReaction)
            {
                sCommandType = sCancelTrigger;
                // Same filtering as in the creation path, so editing offers the same trigger
                // choices as creating.
                var tempList = this.triggerList.CloneObject();
                tempList.RemoveAll((t) => t.Id == sourceTrigger.Id);
                selectedCommandControl = new CancelReactionControl(cr, tempList);
            }
            else if (cr is ExecuteOrderReaction)
            {
                sCommandType = sExecuteOrder;
                selectedCommandControl = new ExecuteOrderCommandControl(cr);
            }
            else if (cr is VirtualZoneReaction)
            {
                sCommandType = sVirtualZone;
                selectedCommandControl = new VirtualZoneCommandControl(cr);
            }
            else if (cr is ExecuteTriggerReaction)
            {
                sCommandType = sExecuteTrigger;
                var tempList = this.triggerList.CloneObject();
                // Applies the same two exclusions as the creation path: the source trigger and
                // triggers that disallow manual execution.
                tempList.RemoveAll((t) => t.Id == sourceTrigger.Id || !t.AllowsManualExecution());
                selectedCommandControl = new ExecuteReactionCommandControl(cr, tempList);
            }
            else if (cr is GenerateRaportReaction)
            {
                sCommandType = sGenerateRaport;
                selectedCommandControl = new GenerateRaportCommandControl(cr) { ConfigurationMenuParent = this.ConfigurationMenuParent };
            }
            else if (cr is VariableReactionBase)
            {
                sCommandType = sChangeVariable;
                selectedCommandControl = new ChangeVariableControl(cr, variableList);
            }
            else if (cr is CommitAlarmReaction)
            {
                sCommandType = sCommitAlarm;
                selectedCommandControl = new AlarmCommitCommandControl(cr);
            }
            else if (cr is GenerateTemperatureLog)
            {
                sCommandType = sTemperatureLog;
                selectedCommandControl = new TemperatureLogControl(cr);
            }
            else if (cr is ChangeElementLayerReaction)
            {
                sCommandType = sChangeElementLayer;
                selectedCommandControl = new ChangeElementLayerCommandControl(cr);
            }
            else if (cr is ChangeElementOpacityReaction)
            {
                sCommandType = sChangeElementOpacity;
                selectedCommandControl = new ChangeElementOpacityCommandControl(cr);
            }
            else if (cr is CreateBackupReaction)
            {
                sCommandType = sBackup;
                selectedCommandControl = new CreateBackupAction(cr);
            }
            else if (cr is GenerateVirtualVariableLog)
            {
                sCommandType = sVirtualVariableLog;
                selectedCommandControl = new VirtualVariableLogControl(cr);
            }

            // Added the same way as in the creation path; CBType is collapsed here, so the user
            // cannot switch to another type.
            if (selectedCommandControl != null)
            {
                stackPanelMain.Children.Add(selectedCommandControl);
                selectedCommandControl.VerticalAlignment = VerticalAlignment.Top; 
            }

            // LblType stays visible in edit mode because the constructor collapses it only for new
            // commands.
            LblType.Content = sCommandType;
        }
    }
}
