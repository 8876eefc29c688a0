using System;
using System.Collections.Generic;
using System.Windows;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.Collections;
using Logs.Enum;
using Translation;
using Person = Calsavex.NIS.Common.Person;

namespace Calsavex.NIS.Client.ActionTriggers
{
    /// <summary>
    /// The editor of one scenario condition (ConditionViewModel): the operator, the kind of trigger
    /// and that kind's editor. Conditions holds the tokens once OK is pressed.
    /// </summary>
    public partial class ConditionView : CfgControl
    {
        internal ConditionView(List<ConditionToken> tokens, List<AppObject> appObjects, TreeNodeView<AppObjectAdapter> treeView,
            List<Tuple<LogType, string>> logs, List<Tuple<State, string>> states, List<NumericVariableBase> variables,
            List<Schedule> schedules, List<DorsaTor.Essential.User> users, List<Person> persons, List<Tuple<OperatorBase, string>> operators,
            List<Tuple<string, string>> damages, int polonLines, List<VirtualZone> virtualZone, List<VirtualZoneComposition> virtualZoneComposition,
            List<DorsaTor.Essential.Trigger> triggers, List<CompositePerson> compositePersons, List<Tuple<LogCategory, string>> logCategories)
        {
            InitializeComponent();
            ViewModel = new ConditionViewModel(tokens, appObjects, treeView, logs, states, variables, schedules, users, persons, operators,
                damages, polonLines, virtualZone, virtualZoneComposition, triggers, compositePersons, logCategories);
            DataContext = ViewModel;
            Loaded += (sender, e) => ViewModel.Load();
            Unloaded += (sender, e) => ViewModel.Unload();
        }

        internal ConditionViewModel ViewModel { get; }

        public List<ConditionToken> Conditions => ViewModel.Conditions;

        public override string WindowName => dictionary.Instance["Condition"];

        public override Size WindowSize => new Size(800, 600);

        public override ResizeMode WindowResizeMode => ResizeMode.CanResize;

        public override EnumButtons WindowButtons => EnumButtons.Cancel | EnumButtons.Ok;

        internal override void OnSave()
        {
            ViewModel.Save();
        }

        internal override void OnCancel()
        {
            ViewModel.Cancel();
        }
    }
}
