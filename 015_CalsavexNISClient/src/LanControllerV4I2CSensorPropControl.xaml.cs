/*
 * Property editor for a LanControllerV4I2CSensor, bound to the sensor so edits apply to it
 * directly. Built with a sensor, it disables the interval, unit and hysteresis controls while the
 * sensor is connected and keeps the slider maximum tied to the interval bounds through
 * IntervalsHasChanged. The two-argument constructor adds the device list and unlocks the number
 * field. NewDevices rejects a used ParentId and Nb pair before AllSetProperly validates intervals
 * and sets default calculation settings.
 */
using CustomControls;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Translation;

namespace Calsavex.NIS.Client {
    /// <summary>
    /// Sensor in controller-I2C property control (for LanControllerV4I2CSensor type)
    /// </summary>
    public partial class LanControllerV4I2CSensorPropControl : UserControl, INewDevice {
        /// <summary>
        /// The edited sensor, null unless one of the sensor-taking constructors ran.
        /// </summary>
        private LanControllerV4I2CSensor tSensor;
        /// <summary>
        /// Set only by the two-argument constructor and enumerated by NewDevices.
        /// </summary>
        private List<AppObject> devices;
        public LanControllerV4I2CSensorPropControl() {
            InitializeComponent();
            nTextBoxName.Title = dictionary.Instance["Name"];
            nUpDownNb.Title = dictionary.Instance["Number"];
            nTextBoxUnit.Title = dictionary.Instance["Unit"];
            nSliderHysteresis.Title = dictionary.Instance["Hysteresis"];
        }

        public LanControllerV4I2CSensorPropControl( LanControllerV4I2CSensor ts )
            : this() {
            tSensor = ts;
            DataContext = tSensor;
            intervals.DataContext = tSensor;
            // A connected sensor cannot have its intervals, unit or hysteresis changed here.
            Enable( !tSensor.IsConnected );
            //calculate max histeresis
            nSliderHysteresis.Max = intervals.GetMaximumHisteresis( tSensor.Min, tSensor.Low, tSensor.High, tSensor.Max );
            intervals.IntervalsHasChanged += intervals_IntervalsHasChanged;
        }

        private void intervals_IntervalsHasChanged( object sender, EventArgs e ) {
            nSliderHysteresis.Max = intervals.MaximumHisteresis;
        }

        public LanControllerV4I2CSensorPropControl( LanControllerV4I2CSensor ts, List<AppObject> devices )
            : this( ts ) {
            nUpDownNb.IsEnabled = true;
            this.devices = devices;
        }

        /// <summary>
        /// Not a plain check: it shows a message when the intervals fail and otherwise calls
        /// SetDefaults before returning true.
        /// </summary>
        public bool AllSetProperly {
            get {
                if( !IntervalsAreCorrect() ) {
                    MessageWindow.Show( dictionary.Instance["Intervals are not set properly"], MessageBoxButton.OK, MessageBoxImage.None );
                    return false;
                }
                SetDefaults();
                return true;
            }
        }

        public List<AppObject> NewDevices {
            get {
                // Any other I2C sensor with equal ParentId and Nb blocks creation; validation is
                // skipped and null returned.
                if( devices.Cast<AppObject>().Where( ob => ob is LanControllerV4I2CSensor
                    && ( ob as LanControllerV4I2CSensor ).ParentId == tSensor.ParentId
                    && ( ob as LanControllerV4I2CSensor ).Nb == tSensor.Nb ).Count() > 0 ) {
                    MessageWindow.Show( dictionary.Instance["Element with that address already exists"], MessageBoxButton.OK, MessageBoxImage.None );
                    return null;
                } else
                if( AllSetProperly ) return new List<AppObject>() { tSensor };
                return null;
            }
        }

        /// <summary>
        /// Enable or disable controls content
        /// </summary>
        /// <param name="enabled"></param>
        public void Enable( bool enabled ) {
            intervals.Enable( enabled );
            nTextBoxUnit.IsEnabled = enabled;
            nSliderHysteresis.IsEnabled = enabled;
        }

        /// <summary>
        /// Check parameter's correctness
        /// </summary>
        /// <returns>True if parameters are correct</returns>
        private bool IntervalsAreCorrect() {
            return intervals.AreCorrectValues();
        }

        private void SetDefaults() {
            // Repeated on every successful validation, so the multiplier of 1 is assigned each
            // time.
            tSensor.SetCalculationOutputAlgorithmLK4( new LanControllerV4SimpleMultiplier( 1 ) );
        }

        private void nTextBoxName_LostFocus( object sender, RoutedEventArgs e ) {
            if( string.IsNullOrWhiteSpace( nTextBoxName.Value ) ) {
                // Unlike the other editors, the default puts " I2C " between the translated label
                // and the number, so number 2 yields the label followed by " I2C 2".
                nTextBoxName.Value = dictionary.Instance["I2C sensor"]+" I2C "+ nUpDownNb.Value.ToString();
                MessageWindow.Show( dictionary.Instance["Name of the sensor is empty. Default name will be set."], MessageBoxButton.OK, MessageBoxImage.None );
            }
        }
    }
}
