using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Calsavex.NIS.Common;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.CustomValidation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for VAlertSensorPropControl.xaml
    /// </summary>
    public partial class VAlertSensorPropControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        private VAlertSensor sensor;

        private VAlert VAlert { get; set; }
        private List<VAlertLine> VAlertLine { get; set; }
        private List<VAlertSensor> SensorLine1 { get; set; }
        private List<VAlertSensor> SensorLine2 { get; set; }

        public VAlertSensorPropControl()
        {
            InitializeComponent();

            setBinding(vAlertSensorName);

            // The editable sensor and line number controls stay hidden unless the sensor is new.
            vAlertSensorNumber.Visibility = System.Windows.Visibility.Collapsed;
            vAlertLineNumber.Visibility = System.Windows.Visibility.Collapsed;
        }

        public VAlertSensorPropControl(List<AppObject> appObjects, long id = -1) : this()
        {
            // set validation for object name
            vAlertSensorName.validation = new AppObjectNameValidation(id, appObjects);
        }

        /// <summary>
        /// VAlertLine is created before the lookup because NewDevices and SetSensorParrentId read
        /// it even when no VAlert is given; SensorLine1 and SensorLine2 are only created by
        /// ListsWithBusyNumber.
        /// </summary>
        public VAlertSensorPropControl(VAlertSensor sensor, List<AppObject> appObjects, VAlert vAlert = null, bool newElement = false) : this(appObjects, sensor.Id)
        {
            Sensor = sensor;
            VAlert = vAlert;
            VAlertLine = new List<VAlertLine>();
            if (vAlert != null)
            {
                ListsWithBusyNumber(appObjects);
            }
            if (newElement)
            {
                vAlertNumberSensor.Visibility = Visibility.Collapsed;
                vAlertSensorNumber.Visibility = Visibility.Visible;
                vAlertLineNumber.Visibility = Visibility.Visible;
                // Every edit runs SetProp, which also moves the sensor's ParentId to the line now
                // selected.
                vAlertSensorName.TextChanged += new TextChangedEventHandler(ChangeValue);
                vAlertSensorNumber.ClickMinusAndPlusChanged += new CustomControls.NUpDown.ClickMinusAndPlusEventHandler(ChangeValue);
                vAlertLineNumber.ClickMinusAndPlusChanged += new CustomControls.NUpDown.ClickMinusAndPlusEventHandler(ChangeValue);
            }
        }

        private void ChangeValue(object sender, EventArgs e)
        {
            SetProp();
        }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> newDev = new List<AppObject>();
                // A missing line is reported first, with its own message; otherwise a taken number
                // gives the "already exists" message.
                if (Sensor != null && VAlertLine.Count > 0 && FreeNumber())
                {
                    newDev.Add(Sensor);
                }
                else
                {
                    if (VAlertLine.Count == 0)
                    {
                        MessageWindow.Show(Translation.dictionary.Instance["Add new element before this"] + ": " +
                            Translation.Texts.Line);
                        return null;
                    }
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"]);
                    return null;
                }
                return newDev;
            }
        }

        public VAlertSensor Sensor
        {
            get
            {
                return sensor;
            }
            set
            {
                sensor = value;
                DataContext = value;
                // Fills the read-only text display and the numeric control used for new sensors.
                vAlertNumberSensor.Value = sensor.Number.ToString();
                vAlertSensorNumber.Value = sensor.Number;
            }
        }

        private bool FreeNumber()
        {
            bool result = true;
            if (SensorLine1.Count > 0 || SensorLine2.Count > 0)
            {
                if (vAlertLineNumber.Value == 1)
                {
                    foreach (var sensorLine in SensorLine1)
                    {
                        if (sensorLine.Number == vAlertSensorNumber.Value)
                        {
                            result = false;
                        }
                    }
                }
                else if (vAlertLineNumber.Value == 2)
                {
                    foreach (var sensorLine in SensorLine2)
                    {
                        if (sensorLine.Number == vAlertSensorNumber.Value)
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gathers the VAlert's lines; a line numbered 1 sets idlines1, any other number sets
        /// idlines2, and a later match overwrites an earlier one.
        /// </summary>
        private void ListsWithBusyNumber(List<AppObject> appObjects)
        {
            long idlines1 = -1;
            long idlines2 = -1;
            SensorLine1 = new List<VAlertSensor>();
            SensorLine2 = new List<VAlertSensor>();
            foreach (var item in appObjects)
            {
                if (item is VAlertLine && (item as VAlertLine).ParentId == VAlert.Id)
                {
                    VAlertLine.Add(item as VAlertLine);
                }
            }
            foreach (var line in VAlertLine)
            {
                if (line.Number == 1)
                {
                    idlines1 = line.Id;
                }
                else
                {
                    idlines2 = line.Id;
                }
            }
            if (VAlertLine.Count > 0)
            {
                if (idlines1 < 0)
                {
                    vAlertLineNumber.Min = 2;
                    vAlertLineNumber.Value = 2;
                }
                if (idlines2 < 0)
                {
                    vAlertLineNumber.Max = 1;
                }
                // Sensors go into the list of the line whose Id matches their ParentId, so
                // FreeNumber can check per line.
                foreach (var item in appObjects)
                {
                    if (item is VAlertSensor)
                    {
                        if ((item as VAlertSensor).ParentId == idlines1)
                        {
                            SensorLine1.Add(item as VAlertSensor);
                        }
                        if ((item as VAlertSensor).ParentId == idlines2)
                        {
                            SensorLine2.Add(item as VAlertSensor);
                        }
                    }
                }
            }
            else
            {
                vAlertLineNumber.Max = 1;
            }
            // Runs after the selector limits are set, so a new sensor starts attached to the
            // selected line.
            SetSensorParrentId();
        }

        public void SetProp()
        {
            Sensor.Name = vAlertSensorName.Value;
            Sensor.Number = (int)vAlertSensorNumber.Value;
            SetSensorParrentId();
        }

        private void SetSensorParrentId()
        {
            if (VAlertLine.Count > 0)
            {
                foreach (var line in VAlertLine)
                {
                    if (line.Number == vAlertLineNumber.Value)
                    {
                        Sensor.ParentId = line.Id;
                    }
                }
            }
        }
    }
}
