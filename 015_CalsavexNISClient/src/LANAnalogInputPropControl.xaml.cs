/*
 * Edits a LANControllerAnalogInput in a WPF form. The fields and the intervals control bind to the
 * input, while the calculation mode, multiplier and set points stay in the control until
 * validation writes the chosen algorithm back. Each constructor first runs the parameterless one,
 * which fills the translated titles and the mode items. It then attaches the input, selects the
 * input's mode and locks the editors if the input is connected. The hysteresis slider's maximum
 * follows the intervals, and NewDevices rejects a duplicate address before calling AllSetProperly.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calsavex.NIS.Common;
using Calsavex.NIS.Client.AnalogInputControl;

namespace Calsavex.NIS.Client
{
    public partial class LANAnalogInputPropControl : UserControl, INewDevice
    {
        /// <summary>
        /// Set points for linear mode; they are loaded from the input when that mode is selected
        /// and replaced only by a confirmed points dialog.
        /// </summary>
        List<PointD> Points;
        LANControllerAnalogInput aInput;
        private List<AppObject> devices;

        public LANAnalogInputPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nUpDownNb.Title = Translation.dictionary.Instance["Number"];
            InitiaizeCalculationModeComboBox();
            nTextBoxUnit.Title = Translation.dictionary.Instance["Unit"];
            nButtonLinearFunctions.Content = Translation.dictionary.Instance["SetPoints"];
            nSliderHysteresis.Title = Translation.dictionary.Instance["Hysteresis"];
        }

        private void intervals_IntervalsHasChanged(object sender, System.EventArgs e)
        {
            // Refreshes the slider bound after the user edits the intervals.
            nSliderHysteresis.Max = intervals.MaximumHisteresis;
        }

        public LANAnalogInputPropControl(LANControllerAnalogInput ai) : this()
        {
            aInput = ai;
            DataContext = aInput;
            intervals.DataContext = aInput;
            SetComboBoxSelectedItem();
            // A connected input has its interval, calculation, unit and hysteresis editors
            // disabled.
            Enable(!ai.IsConnected);
            // Initial bound from the stored Min, Low, High and Max; the event subscribed next
            // keeps it current.
            nSliderHysteresis.Max= intervals.GetMaximumHisteresis(ai.Min, ai.Low, ai.High, ai.Max);
            intervals.IntervalsHasChanged+= new System.EventHandler(intervals_IntervalsHasChanged);
        }

        private void SetComboBoxSelectedItem()
        {
            // Index 1 is LinearFunctions in the enum-ordered combo; any other algorithm selects
            // index 0.
            if (aInput.CalculateOutput is LinearFunctions)
            {
                nComboBoxCalculationMode.SelectedIndex = 1;
                return;
            }
            nComboBoxCalculationMode.SelectedIndex = 0;
        }

        public LANAnalogInputPropControl(LANControllerAnalogInput ai, List<AppObject> devices) : this(ai)
        {
            // Used when adding an input: the number becomes editable and the device list enables
            // the duplicate check.
            nUpDownNb.IsEnabled = true;
            this.devices = devices;
        }

        private void InitiaizeCalculationModeComboBox()
        {
            foreach (var c in Enum.GetNames(typeof(CalculationMode)))
            {
                nComboBoxCalculationMode.Items.Add(Translation.dictionary.Instance[c]);
            }
        }

        public CalculationMode SelectedCalculationMode
        {
            get
            {
                // The combo items are added in Enum.GetNames order, so the index is cast straight
                // to the enum.
                return (CalculationMode)nComboBoxCalculationMode.SelectedIndex;
            }
        }

        public bool AllSetProperly
        {
            get
            {
                // Each failed check shows its own message. A passing mode check also stores the
                // algorithm on the input, so reading this property changes aInput.
                if (!IntervalsAreCorrect())
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Intervals are not set properly"],
                        MessageBoxButton.OK);
                    return false;
                }

                switch (SelectedCalculationMode)
                {
                    case CalculationMode.SimpleMultiplier:
                        if (!MultiplierIsCorrect())
                        {
                            MessageWindow.Show(Translation.dictionary.Instance["Multiplier must be numerical value different from zero"],
                                MessageBoxButton.OK);
                            return false;
                        }

                        break;
                    case CalculationMode.LinearFunctions:
                        if (!LinearFunctionsAreCorrect())
                        {
                            MessageWindow.Show(Translation.dictionary.Instance["AtLeastTwoPoints"],
                                MessageBoxButton.OK);
                            return false;
                        }

                        break;
                }
                return true;
            }
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // A clash is another analog input with the same ParentId and Nb; on a clash the
                // message is shown and null returned without validating.
                if (devices.Cast<AppObject>()
                    .Where(ob => ob is LANControllerAnalogInput && ((LANControllerAnalogInput) ob).ParentId == aInput.ParentId &&
                                 ((LANControllerAnalogInput) ob).Nb == aInput.Nb).Count() > 0)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"],
                        MessageBoxButton.OK);
                }
                else if (AllSetProperly)
                    return new List<AppObject> {aInput};

                return null;
            }
        }

        public void Enable(bool enabled)
        {
            intervals.Enable(enabled);
            nComboBoxCalculationMode.IsEnabled = enabled;
            nTextBoxMultiplier.IsEnabled = enabled;
            nTextBoxUnit.IsEnabled = enabled;
            nButtonLinearFunctions.IsEnabled = enabled;
            nSliderHysteresis.IsEnabled = enabled;
        }

        private bool IntervalsAreCorrect()
        {
            return intervals.AreCorrectValues();
        }

        private bool MultiplierIsCorrect()
        {
            double multiplier;
            // The parse result is not checked: text that fails to parse, such as an empty box or a
            // lone "-", leaves 0 and is rejected below. With the invariant culture, "2.5" gives
            // 2.5 in any locale.
            double.TryParse(nTextBoxMultiplier.Text, NumberStyles.Number,
                NumberFormatInfo.InvariantInfo, out multiplier);

            if (multiplier == 0)
                return false;

            aInput.SetCalculationOutputAlgorithm(new SimpleMultiplier(multiplier));

            return true;
        }

        private bool LinearFunctionsAreCorrect()
        {
            // Fewer than two points are refused.
            if (Points.Count < 2)
                return false;

            aInput.SetCalculationOutputAlgorithm(new LinearFunctions(Points));

            return true;
        }

        private void nTextBoxName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(nTextBoxName.Value))
            {
                // Example: an empty name with number 3 becomes the translated "AnalogInput" text
                // plus " 3".
                nTextBoxName.Value = Translation.dictionary.Instance["AnalogInput"] + " " + nUpDownNb.Value;
                MessageWindow.Show(Translation.dictionary.Instance["Name of the input is empty. Default name will be set."],
                                   MessageBoxButton.OK);
            }
        }

        private void nTextBoxMultiplier_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects typed text containing anything but digits, '.' or '-'. It checks each typed
            // chunk, not the whole text, so "1.2.3" still reaches the parse.
            if (!new Regex("[^0-9.-]+").IsMatch(e.Text))
                e.Handled = false;
            else
                e.Handled = true;
        }

        private void comboBoxCalculationMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Shows only the selected mode's editor and loads its value from the input; the
            // multiplier is written invariantly so MultiplierIsCorrect can parse it back.
            switch (SelectedCalculationMode)
            {
                case CalculationMode.SimpleMultiplier:
                    nButtonLinearFunctions.Visibility = Visibility.Hidden;
                    nTextBoxMultiplier.Visibility = Visibility.Visible;
                    nTextBoxMultiplier.Text = aInput.GetMultiplier.ToString(NumberFormatInfo.InvariantInfo);
                    break;
                case CalculationMode.LinearFunctions:
                    nButtonLinearFunctions.Visibility = Visibility.Visible;
                    nTextBoxMultiplier.Visibility = Visibility.Hidden;
                    Points = aInput.GetLinearFunctionsPoints;
                    break;
            }
        }

        private void nButtonLinearFunctions_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets a copy, so cancelling leaves Points unchanged.
            SetPoints window = new SetPoints(new List<PointD>(Points));
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            bool? result = window.ShowDialog();
            if (result == true)
            {
                Points = window.Points;
            }
        }
    }
}
