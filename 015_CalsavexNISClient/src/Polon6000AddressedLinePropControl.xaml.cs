/*
 * Displays a Polon 6000 addressed line's properties as four titled text boxes. The parameterless
 * constructor sets the translated titles and disables every box except Name. The main constructor
 * stores the line and hides the control-topology box for Addressed_Control lines. It then binds
 * each box one-way to a property of the line, so the line's values appear in the form but edits in
 * the boxes are not written back through these bindings. NewDevices always throws, so this control
 * cannot supply devices through INewDevice.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Devices.PolonFactory.P6000;
using System.Windows.Data;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for Polon6000AddressedLinePropControl.xaml
    /// </summary>
    public partial class Polon6000AddressedLinePropControl : UserControl, INewDevice
    {
        private Polon6000AddressedLine polonLine;
        private List<AppObject> appObjects;

        public Polon6000AddressedLinePropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];

            nTextBoxLineNumber.Title = Translation.dictionary.Instance["Loop number"];
            nTextBoxLineNumber.IsEnabled = false;

            nTextBoxAddressedLineType.Title = Translation.dictionary.Instance["Addressed Line Type"];
            nTextBoxAddressedLineType.IsEnabled = false;

            nTextBoxAddressedLineControlTopology.Title = Translation.dictionary.Instance["Addressed Line Control Topology"];
            nTextBoxAddressedLineControlTopology.IsEnabled = false;
        }

        /// <summary>
        /// Builds a one-way binding whose explicit Source is the polonLine field, which takes
        /// precedence over DataContext; it must only be called after polonLine is assigned, or the
        /// binding has a null source.
        /// </summary>
        public void SetBindingProperty(UserControl control, string property, DependencyProperty dp)
        {
            var b = new Binding();
            b.Path = new PropertyPath(property);
            b.Mode = BindingMode.OneWay;
            b.Source = polonLine;

            BindingOperations.SetBinding(control, dp, b);
        }

        public Polon6000AddressedLinePropControl(Polon6000AddressedLine line, List<AppObject> appObjects) : this()
        {
            // Only Addressed_Control lines hide the topology box; every other line type shows it.
            if (line.AddressedLineType == AddressedLineTypeInfo.Addressed_Control)
            {
                nTextBoxAddressedLineControlTopology.Visibility = Visibility.Collapsed;
            }
            else
            {
                nTextBoxAddressedLineControlTopology.Visibility = Visibility.Visible;
            }

            DataContext = line;
            polonLine = line;
            this.appObjects = appObjects;

            // These calls come after the field assignments because SetBindingProperty reads
            // polonLine at call time.
            SetBindingProperty(nTextBoxName, "Name", NTextBox.ValueProperty);
            SetBindingProperty(nTextBoxLineNumber, "LoopNb", NTextBox.ValueProperty);
            SetBindingProperty(nTextBoxAddressedLineControlTopology, "AddressedLineControlTopologyText", NTextBox.ValueProperty);
            SetBindingProperty(nTextBoxAddressedLineType, "AddressedLineTypeText", NTextBox.ValueProperty);
        }

        public List<AppObject> NewDevices
        {
            // Any read of this property throws NotSupportedException.
            get { throw new NotSupportedException(); }
        }
    }
}
