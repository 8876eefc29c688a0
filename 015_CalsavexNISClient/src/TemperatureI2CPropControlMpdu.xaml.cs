/*
 * A property editor for one TemperatureI2CMpdu sensor, which is bound as the DataContext of both
 * the control and its intervals child. The hysteresis slider's maximum is computed from
 * Min/Low/High/Max at construction and refreshed on every IntervalsHasChanged event. NewDevices is
 * the commit step: it rejects a sensor whose ParentId and Nb match an existing one, then
 * AllSetProperly validates the intervals and sets the output algorithm before the sensor is
 * returned.
 */
using Calsavex.NIS.Client.AnalogInputControl;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Logika interakcji dla klasy TemperatureI2CPropControlMpdu.xaml
    /// </summary>
    public partial class TemperatureI2CPropControlMpdu : UserControl, INewDevice
    {
        #region private fields

        private TemperatureI2CMpdu tSensor;
        private List<AppObject> devices;

        #endregion private fields

        #region Konstruktor

        public TemperatureI2CPropControlMpdu()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
            nTextBoxUnit.Title = Translation.dictionary.Instance["Unit"];
            nSliderHysteresis.Title = Translation.dictionary.Instance["Hysteresis"];
        }

        /// <summary>
        /// The members below read tSensor, so this constructor or the one taking devices must be
        /// used.
        /// </summary>
        public TemperatureI2CPropControlMpdu(TemperatureI2CMpdu ts) : this()
        {
            tSensor = ts;
            this.DataContext = tSensor;

            intervals.DataContext = tSensor;
            // Fields are editable only while the sensor is not connected.
            Enable(!tSensor.IsConnected);

            nSliderHysteresis.Max = intervals.GetMaximumHisteresis(tSensor.Min, tSensor.Low, tSensor.High, tSensor.Max);
            intervals.IntervalsHasChanged += Intervals_IntervalsHasChanged;
        }

        private void Intervals_IntervalsHasChanged(object sender, System.EventArgs e)
        {
            nSliderHysteresis.Max = intervals.MaximumHisteresis;
        }

        /// <summary>
        /// Only this overload sets devices, which NewDevices enumerates, and it enables the number
        /// field.
        /// </summary>
        public TemperatureI2CPropControlMpdu(TemperatureI2CMpdu ts, List<AppObject> devices) : this(ts)
        {
            nUpDownNb.IsEnabled = true;
            this.devices = devices;
        }
        #endregion
        #region Properties
        /// <summary>
        /// This getter has side effects. On failure it shows a message, and on success it replaces
        /// the sensor's output algorithm through SetDefaults.
        /// </summary>
        public bool AllSetProperly
        {
            get
            {
                if (IntervalsAreCorrect() == false)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Intervals are not set properly"], MessageBoxButton.OK, MessageBoxImage.None);
                    return false;
                }
                SetDefaults();
                return true;
            }
        }
        public List<AppObject> NewDevices
        {
            get
            {
                // dodatkowe sprawdzenie duplikatów
                if (devices.Cast<AppObject>().Where(ob => ob is TemperatureI2CMpdu && ((TemperatureI2CMpdu)ob).ParentId == tSensor.ParentId && ((TemperatureI2CMpdu)ob).Nb == tSensor.Nb).Count() > 0)
                {
                    // A duplicate address shows this message, skips validation and falls through
                    // to return null.
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"], MessageBoxButton.OK, MessageBoxImage.None);
                }
                else if (AllSetProperly)
                {
                    return new List<AppObject> { tSensor };
                }
                // Null means the sensor was rejected, either as a duplicate or because its
                // intervals are invalid.
                return null;
            }
        }
        #endregion

        #region Methods
        public void Enable(bool enabled)
        {
            intervals.Enable(enabled);
            nTextBoxUnit.IsEnabled = enabled;
            nSliderHysteresis.IsEnabled = enabled;
        }
        private bool IntervalsAreCorrect()
        {
            if (intervals.AreCorrectValues() == false)
            {
                return false;
            }
            return true;
        }
        private void SetDefaults()
        {
            tSensor.SetCalculationOutputAlgorithmMPDU(new SimpleMultiplierMPDU(1d));
        }
        #endregion
        private void nTextBoxName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(nTextBoxName.Value))
            {
                // An empty name is replaced by the translated sensor label plus the number, for
                // example with Nb 3: "<Temperature sensor> I2C 3".
                nTextBoxName.Value = Translation.dictionary.Instance["Temperature sensor"] + " I2C " + nUpDownNb.Value;
                MessageWindow.Show(Translation.dictionary.Instance["Name of the temperature sensor is empty. Default name will be set."], MessageBoxButton.OK, MessageBoxImage.None);
            }
        }
    }
}
