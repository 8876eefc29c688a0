using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.CustomValidation;

using CustomControls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for VAlertPropControl.xaml
    /// </summary>
    public partial class VAlertPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        private VAlert central;

        public VAlertPropControl()
        {
            InitializeComponent();

            setBinding(vAlertName);
            // Fills the baud list before the data constructors run, so setting Central can select
            // the stored rate.
            FillBoundRateCombo();            

            vAlertBaudRate.Title = Translation.dictionary.Instance["Baud rate"];
            vAlertPort.Title = Translation.dictionary.Instance["COM"];
            vAlertSensorLine1.Title = Translation.Texts.SensorsOnLine + " 1";
            vAlertSensorLine2.Title = Translation.Texts.SensorsOnLine + " 2";
        }

        /// <summary>
        /// A true flag hides both sensor-count fields and false shows them; the edit constructor
        /// passes true.
        /// </summary>
        public VAlertPropControl(List<AppObject> appObjects, bool visible = false, long id = -1) : this()
        {
            AddLineAndSensorBegin(visible);
            // set validation for object name
            vAlertName.validation = new AppObjectNameValidation(id, appObjects);
        }

        public VAlertPropControl(VAlert central, List<AppObject> appObjects) : this(appObjects, true, central.Id)
        {
            Central = central;
        }        

        /// <summary>
        /// On first read this creates the VAlert from the name, port and baud rate; on later reads
        /// it calls SetProp, so every read writes the form into the object.
        /// </summary>
        public VAlert Central
        {
            get
            {
                if (central == null)
                    central = new VAlert(vAlertName.Value, (int)vAlertPort.Value, (int)vAlertBaudRate.SelectedValue);
                else
                    SetProp();
                return central;

            }
            set
            {
                // Port and baud rate are pushed into their controls; the name is left to the data
                // context.
                central = value;
                DataContext = value;
                vAlertPort.Value = central.COMPortNumber;
                vAlertBaudRate.SelectedValue = central.BaudRate;
            }
        }

        private void AddLineAndSensorBegin(bool visible)
        {
            if (visible)
            {
                vAlertSensorLine1.Visibility = System.Windows.Visibility.Collapsed;
                vAlertSensorLine2.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                vAlertSensorLine1.Visibility = System.Windows.Visibility.Visible;
                vAlertSensorLine2.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Ten fixed rates from 600 to 115200; 2400 is preselected and must be one of the added
        /// items for the selection to hold.
        /// </summary>
        private void FillBoundRateCombo()
        {
            vAlertBaudRate.Items.Clear();
            vAlertBaudRate.Items.Add(600);
            vAlertBaudRate.Items.Add(1200);
            vAlertBaudRate.Items.Add(2400);
            vAlertBaudRate.Items.Add(4800);
            vAlertBaudRate.Items.Add(9600);
            vAlertBaudRate.Items.Add(19200);
            vAlertBaudRate.Items.Add(38400);
            vAlertBaudRate.Items.Add(56000);
            vAlertBaudRate.Items.Add(57600);
            vAlertBaudRate.Items.Add(115200);
            vAlertBaudRate.SelectedValue = 2400;
        }

        /// <summary>
        /// The central comes first in the list, ahead of the lines and sensors that take its Id as
        /// their parent.
        /// </summary>
        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> newDev = new List<AppObject>();
                if (Central != null)
                {
                    newDev.Add(Central);
                    newDev.AddRange(AddLinesAndSensors());
                }
                return newDev;
            }
        }

        public void SetProp()
        {
            central.Name = vAlertName.Value;
            central.COMPortNumber = (int)vAlertPort.Value;
            central.BaudRate = (int)vAlertBaudRate.SelectedValue;
        }

        private List<AppObject> AddLinesAndSensors()
        {
            List<AppObject> newDev = new List<AppObject>();
            // Each Central read here runs SetProp again, so the form is copied into the central
            // once more.
            AppObject line1 = new VAlertLine(Translation.Texts.Line + " 1", 1, Central.Id);
            newDev.Add(line1);
            int sensor;
            // Sensor numbers restart at 1 on each line, and each sensor's parent is the Id of its
            // line object.
            for (sensor = 1; sensor <= (int)vAlertSensorLine1.Value; sensor++)
            {
                AppObject newSensor = new VAlertSensor(Translation.Texts.Sensor + " " + sensor.ToString(), sensor, line1.Id);
                newDev.Add(newSensor);
            }
            if ((int)vAlertSensorLine2.Value > 0)
            {
                AppObject line2 = new VAlertLine(Translation.Texts.Line + " 2", 2, Central.Id);
                newDev.Add(line2);
                for (sensor = 1; sensor <= (int)vAlertSensorLine2.Value; sensor++)
                {
                    AppObject newSensor = new VAlertSensor(Translation.Texts.Sensor + " " + sensor.ToString(), sensor, line2.Id);
                    newDev.Add(newSensor);
                }
            }
            return newDev;
        }
    }
}
