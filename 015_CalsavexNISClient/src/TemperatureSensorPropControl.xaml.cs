/*
 * Edits a TemperatureSensor in a WPF form. The fields and the intervals control bind to the
 * sensor, and the hysteresis slider's maximum follows the intervals at start and after each
 * change. A connected sensor has its intervals and hysteresis locked. NewDevices first rejects a
 * duplicate address, then validates the intervals; only on success does it set the sensor's
 * calculation to a 0.1 multiplier and its unit to °C.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;


namespace Calsavex.NIS.Client
{
    public partial class TemperatureSensorPropControl : UserControl, INewDevice
    {
        TemperatureSensor tSensor;
        private List<AppObject> devices;

        public TemperatureSensorPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
            nSliderHysteresis.Title = Translation.dictionary.Instance["Hysteresis"];
        }

        public TemperatureSensorPropControl(TemperatureSensor ts) : this()
        {
            tSensor = ts;
            DataContext = tSensor;
            intervals.DataContext = tSensor;
            Enable(!ts.IsConnected);
            // Initial bound from the stored Min, Low, High and Max; the event subscribed next
            // keeps it current.
            nSliderHysteresis.Max= intervals.GetMaximumHisteresis(tSensor.Min, tSensor.Low, tSensor.High, tSensor.Max);

            intervals.IntervalsHasChanged+= new System.EventHandler(intervals_IntervalsHasChanged);
        }

        private void intervals_IntervalsHasChanged(object sender, System.EventArgs e)
        {
            nSliderHysteresis.Max = intervals.MaximumHisteresis;
        }

        public TemperatureSensorPropControl(TemperatureSensor ts, List<AppObject> devices) : this(ts)
        {
            // Used when adding a sensor: the number becomes editable and the device list enables
            // the duplicate check in NewDevices.
            nUpDownNb.IsEnabled = true;
            this.devices = devices;
        }

        public bool AllSetProperly
        {
            get
            {
                if (!IntervalsAreCorrect())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Intervals are not set properly"],
                        MessageBoxButton.OK);
                    return false;
                }
                // Reading this property changes the sensor: the defaults are written on every
                // successful check.
                SetDefaults();
                return true;
            }
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // A clash is another TemperatureSensor with the same ParentId and Nb.
                if (devices.Cast<AppObject>()
                    .Where(ob => ob is TemperatureSensor && ((TemperatureSensor) ob).ParentId == tSensor.ParentId &&
                                 ((TemperatureSensor) ob).Nb == tSensor.Nb).Count() > 0)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"],
                        MessageBoxButton.OK);
                }
                else if (AllSetProperly)
                    return new List<AppObject> {tSensor};
                
                return null;
            }
        }

        public void Enable(bool enabled)
        {
            intervals.Enable(enabled);
            nSliderHysteresis.IsEnabled = enabled;
        }

        private bool IntervalsAreCorrect()
        {
            return intervals.AreCorrectValues();
        }

        private void SetDefaults()
        {
            tSensor.SetCalculationOutputAlgorithm(new SimpleMultiplier(0.1));
            tSensor.Unit = "°C";
        }

        private void nTextBoxName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(nTextBoxName.Value))
            {
                // Example: an empty name with number 2 becomes the translated "Temperature sensor"
                // text plus " 2".
                nTextBoxName.Value = Translation.dictionary.Instance["Temperature sensor"] + " " + nUpDownNb.Value;
                MessageWindow.Show(Translation.dictionary.Instance["Name of the temperature sensor is empty. Default name will be set."],
                                   MessageBoxButton.OK);
            }
        }
    }
}
