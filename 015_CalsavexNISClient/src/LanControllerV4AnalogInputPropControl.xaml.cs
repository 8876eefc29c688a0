/*
 * Property editor for a LanControllerV4AnalogInput, bound straight to the object so edits change
 * it in place. The single-argument constructor allows editing only while the input is not
 * connected and keeps the hysteresis slider's maximum in step with the interval bounds. The
 * two-argument constructor also unlocks the number field and supplies the list that NewDevices
 * searches for an address clash before AllSetProperly validates the intervals.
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
    /// Analog Input property control (for LanControllerV4AnalogInput type)
    /// </summary>
    public partial class LanControllerV4AnalogInputPropControl : UserControl, INewDevice {
        /// <summary>
        /// The edited input, assigned only by the constructors that take one; the parameterless
        /// constructor leaves it null.
        /// </summary>
        private LanControllerV4AnalogInput tSensorAnalog;
        /// <summary>
        /// Existing objects searched for address clashes; only the two-argument constructor assigns
        /// it, and NewDevices enumerates it.
        /// </summary>
        private List<AppObject> devices;

        public LanControllerV4AnalogInputPropControl() {
            InitializeComponent();
            //translation
            nTextBoxName.Title = dictionary.Instance["Name"];
            nUpDownNb.Title = dictionary.Instance["Number"];
            nTextBoxUnit.Title = dictionary.Instance["Unit"];
            nSliderHysteresis.Title = dictionary.Instance["Hysteresis"];
            nRawValue.Title = dictionary.Instance["RawValue"];
        }

        public LanControllerV4AnalogInputPropControl( LanControllerV4AnalogInput ts )
            : this() {
            tSensorAnalog = ts;
            DataContext = tSensorAnalog;
            intervals.DataContext = tSensorAnalog;
            // A connected input gets its intervals, unit and hysteresis locked; name and number
            // are not touched here.
            Enable( !tSensorAnalog.IsConnected );
            //calculate max histeresis
            nSliderHysteresis.Max = intervals.GetMaximumHisteresis( tSensorAnalog.Min, tSensorAnalog.Low, tSensorAnalog.High, tSensorAnalog.Max );
            intervals.IntervalsHasChanged += intervals_IntervalsHasChanged;
        }

        private void intervals_IntervalsHasChanged( object sender, EventArgs e ) {
            nSliderHysteresis.Max = intervals.MaximumHisteresis;
        }

        public LanControllerV4AnalogInputPropControl( LanControllerV4AnalogInput ts, List<AppObject> devices )
            : this( ts ) {
            nUpDownNb.IsEnabled = true;
            this.devices = devices;
        }

        /// <summary>
        /// The getter has side effects: it shows a message when the intervals are wrong, and on
        /// success it calls SetDefaults, which assigns a multiplier of 1 as the calculation
        /// algorithm.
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
                // A clash is any analog input with the same ParentId and Nb; it shows a message
                // and returns null before validation runs.
                if( devices.Cast<AppObject>().Where( ob => ob is LanControllerV4AnalogInput
                    && ( ob as LanControllerV4AnalogInput ).ParentId == tSensorAnalog.ParentId
                    && ( ob as LanControllerV4AnalogInput ).Nb == tSensorAnalog.Nb ).Count() > 0 ) {
                    MessageWindow.Show( dictionary.Instance["Element with that address already exists"], MessageBoxButton.OK, MessageBoxImage.None );
                    return null;
                } else
                if( AllSetProperly ) return new List<AppObject>() { tSensorAnalog };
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
            // Runs on every successful AllSetProperly, so it is repeated each time validation
            // passes.
            tSensorAnalog.SetCalculationOutputAlgorithmLK4( new LanControllerV4SimpleMultiplier( 1 ) );
        }

        private void nTextBoxName_LostFocus( object sender, RoutedEventArgs e ) {
            // Whitespace-only names count as empty. The default joins the translated label and the
            // current number; for number 3 it becomes that label followed by " 3".
            if( string.IsNullOrWhiteSpace( nTextBoxName.Value ) ) {
                nTextBoxName.Value = dictionary.Instance["AnalogInput"] + " " + nUpDownNb.Value.ToString();
                MessageWindow.Show( dictionary.Instance["Name of the input is empty. Default name will be set."], MessageBoxButton.OK, MessageBoxImage.None );
            }
        }
    }
}
