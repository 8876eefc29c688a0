/*
 * Edits one LanControllerV4Output in a form. The constructors translate the field titles, copy the
 * output's name and number into the inputs and make the output the data context. When a list of
 * existing objects is also given, the number becomes editable and the reset-time controls are
 * hidden. NewDevices then hands back the output only if no listed output has the same ParentId and
 * Nb. Leaving the name field blank fills in a default name built from the number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for LanControllerV4OutputPropControl.xaml
    /// </summary>
    public partial class LanControllerV4OutputPropControl:System.Windows.Controls.UserControl, INewDevice
    {
        #region fields 
        private LanControllerV4Output output;
        private List<AppObject> devices;
        #endregion

        #region constructors

        public LanControllerV4OutputPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = dictionary.Instance["Name"];
            nUpDownNb.Title = dictionary.Instance["Number"];
            nTextBoxResetTime.Title = dictionary.Instance["ResetTime"] + " [s]";
            labelResetTime.Content= dictionary.Instance["For 0 normal output work"];
        }

        public LanControllerV4OutputPropControl(LanControllerV4Output sc) : this()
        {
            Output = sc;
            this.DataContext = sc;
        }

        public LanControllerV4OutputPropControl(LanControllerV4Output sc, List<AppObject> _devices) : this(sc)
        {
            this.devices = _devices;
            nUpDownNb.IsEnabled = true;
            nTextBoxResetTime.Visibility = System.Windows.Visibility.Collapsed;
            seperatorResetTime.Visibility = System.Windows.Visibility.Collapsed;
            labelResetTime.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion

        public List<AppObject> NewDevices
        {
            get
            {
                // Every LanControllerV4Output in devices is compared, including the edited object
                // itself if the list holds it. Any match on both ParentId and Nb shows a message
                // and makes the getter return null instead of a one-item list.
                if (devices.Cast<AppObject>().Where(ob => ob is LanControllerV4Output && ((LanControllerV4Output)ob).ParentId == output.ParentId && ((LanControllerV4Output)ob).Nb == output.Nb).Count() > 0)
                {
                    MessageWindow.Show(dictionary.Instance["Element with that address already exists"], System.Windows.MessageBoxButton.OK);
                }
                else
                {
                    return  new List<AppObject>() { output };
                }
                return null;
            }
        }

        #region methods

        /// <summary>
        /// The setter copies Name and Nb into the inputs only at the moment of assignment; it does
        /// not watch the output for later changes.
        /// </summary>
        private LanControllerV4Output Output
        {
            get
            {
                return output;
            }
            set
            {
                output = value;
                nTextBoxName.Value = output.Name;
                nUpDownNb.Value = output.Nb;
            }
        }

        private void nTextBoxName_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            if (String.IsNullOrWhiteSpace(nTextBoxName.Value))
            {
                // For number 3 this gives the translated word for "Output", a space and "3".
                nTextBoxName.Value= dictionary.Instance["Output"] + " " + nUpDownNb.Value.ToString();
                MessageWindow.Show(dictionary.Instance["Name of the output is empty. Default name will be set."], System.Windows.MessageBoxButton.OK);
            }
        }

        #endregion
    }
}
