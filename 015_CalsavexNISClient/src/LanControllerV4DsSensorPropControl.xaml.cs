/*
 * Property editor for a LanControllerV4DsSensor, bound directly to the sensor so edits change it
 * in place. The single-argument constructor locks the intervals, unit and hysteresis while the
 * sensor is connected and recomputes the hysteresis limit whenever the intervals change. The
 * two-argument constructor enables the number field and supplies the device list. NewDevices first
 * rejects a duplicate address, then runs AllSetProperly, which validates intervals and applies
 * default calculation settings.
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
    /// Sensor in controller-1Wire property control (for LanControllerV4DsSensor type)
    /// </summary>
    public partial class LanControllerV4DsSensorPropControl : UserControl, INewDevice {
        /// <summary>
        /// The edited sensor; the parameterless constructor leaves it null, so only the other
        /// constructors make the members below usable.
        /// </summary>
        private LanControllerV4DsSensor tSensor1Wire;
        /// <summary>
        /// Assigned only by the two-argument constructor; NewDevices enumerates it for the
        /// duplicate check.
        /// </summary>
        private List<AppObject> devices;

        public LanControllerV4DsSensorPropControl() {
            InitializeComponent();
            //translation
            nTextBoxName.Title = dictionary.Instance["Name"];
            nUpDownNb.Title = dictionary.Instance["Number"];
            nTextBoxUnit.Title = dictionary.Instance["Unit"];
            nSliderHysteresis.Title = dictionary.Instance["Hysteresis"];
            nOffset.Title = dictionary.Instance["Offset"];
        }

        public LanControllerV4DsSensorPropControl( LanControllerV4DsSensor ts )
            : this() {
            tSensor1Wire = ts;
            DataContext = tSensor1Wire;
            intervals.DataContext = tSensor1Wire;
            // Editing is allowed only while the sensor is disconnected; name and number stay as
            // the XAML sets them.
            Enable( !tSensor1Wire.IsConnected );
            //calculate max histeresis
            nSliderHysteresis.Max = intervals.GetMaximumHisteresis( tSensor1Wire.Min, tSensor1Wire.Low, tSensor1Wire.High, tSensor1Wire.Max );
            intervals.IntervalsHasChanged += intervals_IntervalsHasChanged;
        }

        private void intervals_IntervalsHasChanged( object sender, EventArgs e ) {
            nSliderHysteresis.Max = intervals.MaximumHisteresis;
        }

        public LanControllerV4DsSensorPropControl( LanControllerV4DsSensor ts, List<AppObject> devices )
            : this( ts ) {
            nUpDownNb.IsEnabled = true;
            this.devices = devices;
        }

        /// <summary>
        /// Besides validating, the getter shows a message on failure and, on success, assigns a
        /// multiplier of 1 through SetDefaults.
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
                // Same ParentId and Nb on another One Wire sensor counts as a taken address; the
                // message is shown and null returned without validating.
                if( devices.Cast<AppObject>().Where( ob => ob is LanControllerV4DsSensor
                    && ( ob as LanControllerV4DsSensor ).ParentId == tSensor1Wire.ParentId
                    && ( ob as LanControllerV4DsSensor ).Nb == tSensor1Wire.Nb ).Count() > 0 ) {
                    MessageWindow.Show( dictionary.Instance["Element with that address already exists"], MessageBoxButton.OK, MessageBoxImage.None );
                    return null;
                } else
                if( AllSetProperly ) return new List<AppObject>() { tSensor1Wire };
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
            // Called on each successful validation, so the multiplier of 1 is assigned again every
            // time.
            tSensor1Wire.SetCalculationOutputAlgorithmLK4( new LanControllerV4SimpleMultiplier( 1 ) );
        }

        private void nTextBoxName_LostFocus( object sender, RoutedEventArgs e ) {
            // An empty or whitespace name is replaced by the translated sensor label plus a space
            // and the number, for example the label followed by " 5" for number 5, and the user is
            // told.
            if( string.IsNullOrWhiteSpace( nTextBoxName.Value ) ) {
                nTextBoxName.Value = dictionary.Instance["Temperature sensor One Wire"] + " " + nUpDownNb.Value.ToString();
                MessageWindow.Show( dictionary.Instance["Name of the temperature sensor is empty. Default name will be set."], MessageBoxButton.OK, MessageBoxImage.None );
            }
        }
    }
}
