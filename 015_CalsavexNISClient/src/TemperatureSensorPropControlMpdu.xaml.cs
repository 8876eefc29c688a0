/*
 * Edits an MPDU temperature sensor: its name, number, unit, four thresholds in the intervals
 * control, and a hysteresis slider. The slider's maximum follows the thresholds: it is computed at
 * start and updated whenever intervals raises IntervalsHasChanged. NewDevices returns the sensor
 * only when no sibling shares its address and the intervals pass AreCorrectValues. In that case it
 * also sets a multiplier-of-1 output algorithm on the sensor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Calsavex.NIS.Common;
using System.Windows.Forms;

namespace Calsavex.NIS.Client
{
    public partial class TemperatureSensorPropControlMpdu : System.Windows.Controls.UserControl, INewDevice
    {
        TemperatureSensorMpdu tSensor;
        List<AppObject> devices;

        public TemperatureSensorPropControlMpdu()
        {
            this.InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
            nTextBoxUnit.Title = Translation.dictionary.Instance["Unit"];
            nSliderHysteresis.Title = Translation.dictionary.Instance["Hysteresis"];
        }

        public TemperatureSensorPropControlMpdu(TemperatureSensorMpdu ts)
            : this()
        {
            tSensor = ts;
            this.DataContext = tSensor;
            this.intervals.DataContext = tSensor;
            // Editing of thresholds, unit and hysteresis is turned off for a sensor that reports
            // IsConnected.
            Enable(!tSensor.IsConnected);
            // The first slider maximum comes from the sensor's four stored thresholds, before any
            // change event fires.
            nSliderHysteresis.Max = intervals.GetMaximumHisteresis(tSensor.Min, tSensor.Low, tSensor.High, tSensor.Max);
            intervals.IntervalsHasChanged += new EventHandler(intervals_IntervalsHasChanged);
        }

        void intervals_IntervalsHasChanged(object sender, EventArgs e)
        {
            nSliderHysteresis.Max = intervals.MaximumHisteresis;
        }

        public TemperatureSensorPropControlMpdu(TemperatureSensorMpdu ts, List<AppObject> devices)
            : this(ts)
        {
            // Only the add path, which passes the device list, lets the number be edited;
            // NewDevices relies on that list.
            this.nUpDownNb.IsEnabled = true;
            this.devices = devices;
        }

        public bool AllSetProperly
        {
            get
            {
                // Reading this property has effects: on failure it shows a message, and on success
                // SetDefaults changes the sensor's output algorithm.
                if (!IntervalsAreCorrect()) { MessageWindow.Show(Translation.dictionary.Instance["Intervals are not set properly"]); return false; }

                SetDefaults();
                return true;
            }
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Another TemperatureSensorMpdu with the same ParentId and Nb is a clash. This is
                // checked before the intervals, so a clash never shows the interval message.
                if (devices.Cast<AppObject>().Where(
                        ob => ob is TemperatureSensorMpdu &&
                            (ob as TemperatureSensorMpdu).ParentId == tSensor.ParentId &&
                            (ob as TemperatureSensorMpdu).Nb == tSensor.Nb
                    ).Count() > 0)
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"]);
                else
                    if (AllSetProperly)
                        return new List<AppObject> { tSensor };

                return null;
            }
        }

        public void Enable(Boolean enabled)
        {
            intervals.Enable(enabled);
            nTextBoxUnit.IsEnabled = enabled;
            nSliderHysteresis.IsEnabled = enabled;
        }

        Boolean IntervalsAreCorrect()
        {
            return intervals.AreCorrectValues();
        }

        void SetDefaults()
        {
            tSensor.SetCalculationOutputAlgorithmMPDU(new Calsavex.NIS.Common.SimpleMultiplierMPDU(1));
        }

        private void nTextBoxName_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(nTextBoxName.Value))
            {
                // A blank name falls back to the translated label followed by the current number.
                nTextBoxName.Value = Translation.dictionary.Instance["Temperature sensor"] + " " + this.nUpDownNb.Value.ToString();
                MessageWindow.Show(Translation.dictionary.Instance["Name of the temperature sensor is empty. Default name will be set."]);
            }
        }
    }
}
