using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Calsavex.NIS.Client.Devices.PolonFactory.P6000;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.P6000.ConfigurationUpdater;
using Translation;

namespace Calsavex.NIS.Client.Devices.PolonModel
{
    /// <summary>
    /// The action column of one row of the fire panel configuration comparison: the action chosen
    /// for the pair of elements, and, where they differ, the actions the operator may pick from
    /// (keep the stored element with the new values, add the new one, remove the stored one).
    /// </summary>
    internal class DataGridDeviceElementActionViewModel : ValidatableViewModelBase
    {
        private Tuple<Polon6000DeviceAction, string> selectedAction;
        private bool buttonConfirmEnabled;
        private Visibility comboBoxVisibility = Visibility.Visible;
        private string labelConfirmContent = "";
        private string toolTipDifferenceText = "";

        public DataGridDeviceElementActionViewModel(INavigator navigator, Polon6000DeviceConfigurationViewModel configuration)
            : base(navigator)
        {
            PossibleActions = new[] { Polon6000DeviceAction.Change, Polon6000DeviceAction.Add, Polon6000DeviceAction.Remove }
                .Select(a => new Tuple<Polon6000DeviceAction, string>(a, dictionary.Instance[a.Description()]))
                .ToList();
        }

        public List<Tuple<Polon6000DeviceAction, string>> PossibleActions { get; }

        public Tuple<Polon6000DeviceAction, string> SelectedAction
        {
            get { return selectedAction; }
            set { SetProperty(ref selectedAction, value); }
        }

        public bool ButtonConfirmEnabled
        {
            get { return buttonConfirmEnabled; }
            set { SetProperty(ref buttonConfirmEnabled, value); }
        }

        public Visibility ComboBoxVisibility
        {
            get { return comboBoxVisibility; }
            set { SetProperty(ref comboBoxVisibility, value); }
        }

        public string LabelConfirmContent
        {
            get { return labelConfirmContent; }
            set { SetProperty(ref labelConfirmContent, value); }
        }

        /// <summary>
        /// What differs between the stored and the new element.
        /// </summary>
        public string ToolTipDifferenceText
        {
            get { return toolTipDifferenceText; }
            set { SetProperty(ref toolTipDifferenceText, value); }
        }
    }
}
