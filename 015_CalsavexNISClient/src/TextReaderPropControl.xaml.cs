/*
 * Edits a text reader's settings through two combo boxes, one for the communication type and one
 * for the separator (package builder) type. Each selection swaps in a matching configurator
 * control, exposed as CommunicationCtrl or SeparatorCtrl for the XAML to show. Both data
 * constructors set the reader, fill the combo boxes from the reader's available types, select
 * entries and then build both sub-controls from the reader's own objects. SetProp pulls the
 * configured objects back out of the sub-controls onto the reader, and NewDevices calls it before
 * handing the reader back as the single new device.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication;
using Calsavex.NIS.Common.Essential.Integrations.DataReader.TextReader;
using TextReaderCommonInt = Calsavex.NIS.Common.Essential.Integrations.DataReader.TextReader.TextReader;

using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Client.Devices.TextReader;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for TextReaderPropControl.xaml
    /// </summary>
    public partial class TextReaderPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        private TextReaderCommonInt textReader;
        private Control _communicationCtrl;
        private Control _separatorCtrl;

        public TextReaderPropControl()
        {
            InitializeComponent();

            // These two content areas get this control as their data context so they can reach
            // CommunicationCtrl and SeparatorCtrl, while the rest of the form later gets the
            // reader as its data context.
            ConfigurationContent.DataContext = this;
            SeparatorContent.DataContext = this;
            // The handlers read the selection from their sender, so they listen on the inner combo boxes.
            nComboBoxCommunicationType.comboBox.SelectionChanged += nComboBoxCommunicationType_SelectionChanged;
            nComboBoxSeparatorType.comboBox.SelectionChanged += nComboBoxSeparatorType_SelectionChanged;
            setBinding(nTextBoxName);
        }

        /// <summary>
        /// Edits an existing reader; the name validation receives the reader's own id.
        /// </summary>
        public TextReaderPropControl(TextReaderCommonInt reader, List<AppObject> appObjects) : this()
        {
            textReader = reader;
            DataContext = textReader;
            // The item sources must be filled before the current objects are selected in them.
            InitializeComboBox();
            nComboBoxCommunicationType.SelectedItem = textReader.Communication;
            nComboBoxSeparatorType.SelectedItem = textReader.PackageBuilder;
            // The sub-controls are built from the reader's own objects after the selection is set,
            // so they show its current settings.
            SetControl();
            // set validation for object name
            nTextBoxName.validation = new AppObjectNameValidation(textReader.Id, appObjects);
        }

        /// <summary>
        /// Builds a new reader named "Reader" with a TCP server communication and a "#" text
        /// separator; id stays -1 for the name validation unless given.
        /// </summary>
        public TextReaderPropControl(List<AppObject> appObjects, long id = -1) : this()
        {
            textReader = new TextReaderCommonInt("Reader",
                                                new TcpServerCommunication(),
                                                new TextSeparatorPackageBuilder("#"));
            DataContext = textReader;
            InitializeComboBox();
            // Indexes 1 and 0 are positions in the lists from AvailableCommunicationTypes and
            // AvailableSeparatorTypes, while SetControl below still builds from the reader's TCP
            // and "#" objects.
            nComboBoxCommunicationType.SelectedIndex = 1;
            nComboBoxSeparatorType.SelectedIndex = 0;
            SetControl();
            // set validation for object name
            nTextBoxName.validation = new AppObjectNameValidation(id, appObjects);
        }

        /// <summary>
        /// Raising the property change lets the bound content area show the newly assigned
        /// configurator.
        /// </summary>
        public Control CommunicationCtrl
        {
            get { return _communicationCtrl; }
            set
            {
                _communicationCtrl = value;
                OnPropertyChanged("CommunicationCtrl");
            }
        }

        public Control SeparatorCtrl
        {
            get { return _separatorCtrl; }
            set
            {
                _separatorCtrl = value;
                OnPropertyChanged("SeparatorCtrl");
            }
        }

        /// <summary>
        /// Chooses the configurator by runtime type; any other type, including null when the
        /// selected item is not a DataReaderCommunicationBase, clears the control.
        /// </summary>
        private void SetCommunicationControl(DataReaderCommunicationBase param)
        {
            if (param is TcpServerCommunication)
                CommunicationCtrl = new TcpServerConfiguratorCtrl(param);
            else if (param is SerialPortCommunication)
                CommunicationCtrl = new SerialPortConfiguratorCtrl(param);
            else
                CommunicationCtrl = null;
        }

        /// <summary>
        /// Same scheme for the separator: text separator or start/stop separator, anything else
        /// clears SeparatorCtrl.
        /// </summary>
        private void SetPackageBuilderControl(PackageBuilderBase packageBuilder)
        {
            if (packageBuilder is TextSeparatorPackageBuilder)
                SeparatorCtrl = new TextSeparatorPackageBuilderCtrl(packageBuilder);
            else if(packageBuilder is StartStopSeparatorPackageBuilder)
                SeparatorCtrl = new StartStopSeparatorPackageBuilderCtrl(packageBuilder);
            else
                SeparatorCtrl = null;
        }

        private void SetControl()
        {
            SetCommunicationControl(textReader.Communication);
            SetPackageBuilderControl(textReader.PackageBuilder);
        }

        private void InitializeComboBox()
        {
            nComboBoxCommunicationType.ItemsSource = textReader.AvailableCommunicationTypes();
            nComboBoxSeparatorType.ItemsSource = textReader.AvailableSeparatorTypes();
        }

        /// <summary>
        /// Expects both sub-controls to be set and to implement IConfigurator and IPackageBuilder,
        /// since each is cast and called without a check.
        /// </summary>
        public void SetProp()
        {
            textReader.Communication = (CommunicationCtrl as IConfigurator).GetCommunicationObject();
            textReader.PackageBuilder = (SeparatorCtrl as IPackageBuilder).GetSeparatorObject();
        }

        /// <summary>
        /// The sender is the inner ComboBox, wired in the parameterless constructor.
        /// </summary>
        private void nComboBoxCommunicationType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetCommunicationControl((sender as ComboBox).SelectedItem as DataReaderCommunicationBase);
        }

        private void nComboBoxSeparatorType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetPackageBuilderControl((sender as ComboBox).SelectedItem as PackageBuilderBase);
        }

        /// <summary>
        /// SetProp runs first so the returned reader carries whatever the sub-controls currently
        /// hold; the list has one entry, or none when textReader is null.
        /// </summary>
        public List<AppObject> NewDevices
        {
            get
            {
                SetProp();
                List<AppObject> newDev = new List<AppObject>();
                if (textReader != null)
                {
                    newDev.Add(textReader);
                }
                return newDev;
            }
        }
    }
}
