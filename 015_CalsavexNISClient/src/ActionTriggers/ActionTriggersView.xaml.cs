using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Client.Controls;
using Translation;

namespace Calsavex.NIS.Client.ActionTriggers
{
    /// <summary>
    /// The scenario editor: scenarios, the condition rows and the steps of the selected one
    /// (ActionTriggersViewModel), saved to the server with SaveActionTriggers.
    /// </summary>
    public partial class ActionTriggersView : CfgControl
    {
        public ActionTriggersView() : this(null)
        {
        }

        /// <summary>
        /// With a report, a scenario that sends it is added and saved once the scenarios are in.
        /// </summary>
        public ActionTriggersView(CreateReport report)
        {
            InitializeComponent();
            ViewModel = report == null ? new ActionTriggersViewModel() : new ActionTriggersViewModel(report);
            ViewModel.ConfigurationMenuParent = ConfigurationMenuParent;
            DataContext = ViewModel;
            columnTriggerName.Header = dictionary.Instance["Name"];
            columnTriggerEnabled.Header = dictionary.Instance["Active"];
            buttonCloneTrigger.Content = dictionary.Instance["Copy"];
            buttonPseudoCode.Content = dictionary.Instance["Description"];
            buttonEnableSelected.Content = dictionary.Instance["Enable"];
            buttonDisableSelected.Content = dictionary.Instance["Disable"];
            buttonEnableAll.Content = dictionary.Instance["Enable all"];
            buttonDisableAll.Content = dictionary.Instance["Disable all"];
            buttonEditCondition.Content = dictionary.Instance["Edit"];
            buttonCloneCondition.Content = dictionary.Instance["Copy"];
            buttonVariables.Content = dictionary.Instance["Variables"];
            buttonSchedules.Content = dictionary.Instance["Schedules"];
            buttonTriggers.Content = dictionary.Instance["Triggers"];
            buttonEditOrder.Content = dictionary.Instance["Edit"];
            buttonCloneOrder.Content = dictionary.Instance["Copy"];
        }

        internal ActionTriggersViewModel ViewModel { get; }

        public override string WindowName => dictionary.Instance["Scenarios"];

        public override Size WindowSize => new Size(1100, 700);

        public override ResizeMode WindowResizeMode => ResizeMode.CanResize;

        public override EnumButtons WindowButtons => EnumButtons.Cancel | EnumButtons.Ok | EnumButtons.Save | EnumButtons.Refresh;

        internal override void OnSave()
        {
            ViewModel.ConfigurationMenuParent = ConfigurationMenuParent;
            if (ViewModel.SaveCommand.CanExecute(null))
                ViewModel.SaveCommand.Execute(null);
        }

        internal override void OnCancel()
        {
            ViewModel.CancelCommand.Execute(null);
        }

        internal override void OnRefresh()
        {
            ViewModel.Refresh(SetElement, gridTriggers);
            SetElement = null;
        }

        private void gridTriggers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.ConfigurationMenuParent = ConfigurationMenuParent;
            ViewModel.SelectTriggers(gridTriggers.SelectedItems);
        }

        private void gridConditions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.SelectConditions(gridConditions.SelectedItems);
        }

        private void gridOrders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.SelectOrders(gridOrders.SelectedItems);
        }
    }
}
