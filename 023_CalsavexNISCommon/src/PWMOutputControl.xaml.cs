using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Utilities.Communication;
using Calsavex.NIS.Common.Comunication;
using Utilities;
using Calsavex.NIS.Common.ClientSide;


namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Interaction logic for PWMOutputControl.xaml
    /// </summary>
    public partial class PWMOutputControl : UserControl
    {
        #region Members
        public bool SliderDisabled { get; set; }
        public bool SwitchDisabled { get; set; }
        private ImageSource on;
        private ImageSource off;
        private ImageSource offline;


        PWMOutput pwm;
        #endregion





        #region Initialize function

        public PWMOutputControl()
        {
            InitializeComponent();
            on = (ImageSource)Resources["on"];
            off = (ImageSource)Resources["off"];
            offline = (ImageSource)Resources["unactive"];

            dutySlider.slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(slider_ValueChanged);
            dutySlider.SliderHasBeenMoved += new EventHandler<double>(SendValueToserver);
            
        }
        bool ignorRefresh;
        void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Any slider value change marks the next refresh to be skipped; Refresh clears the
            // flag again after its own SetDuty.
            ignorRefresh = true;
            if (dutySlider.IsLabelUpdateNeeded )
            {
                dutyLabel.SetValue(e.NewValue);
            }
        }
        /// <summary>
        /// Refresh needs the images and slider handlers from the default constructor, so it runs
        /// after this().
        /// </summary>
        public PWMOutputControl(PWMOutput pw)
            : this()
        {
            Refresh(pw);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Change the size of the control.
        /// </summary>
        /// <param name="_size">New size of the control</param>
        public void ChangeSize(double _size)
        {
            
            // Grid and glow are kept square, with both sides set to the one size.
            mainGrid.Height = _size;
            mainGrid.Width = _size;
            imgGlow.Height = _size;
            imgGlow.Width = _size;
            dutySlider.ChangeSize(_size);
        }

        
        /// <summary>
        /// Refresh the PWM output object.
        /// </summary>
        /// <param name="pw"></param>
        public void Refresh(PWMOutput pw)
        {
            // The stored output is replaced only when it differs by Equals; the duty shown below
            // is always read from the stored object.
            if (pwm == null || !pwm.Equals(pw)){
                pwm = pw;
            }
            // The flag is set by any local slider change or send, so the next server refresh is
            // skipped once and the flag cleared; this stops a stale server duty from snapping the
            // slider back. Simulators always apply the refresh, since they hold the value locally.
            if (!ignorRefresh || pwm is ISimulator) { //the ignorRefresh is for a situation when the server does not update the new value until the value is set again from the client
                dutyLabel.SetValue(pwm.Duty);
                dutySlider.SetDuty(pwm.Duty);
                ignorRefresh = false;
            }
            else {
                ignorRefresh = false;
            }

        }
        /// <summary>
        /// Enable or disable all the items in the control.
        /// </summary>
        /// <param name="enable">True is to enable and False to disable.</param>
        public void Enable(bool enable)
        {
            dutyLabel.Enable(enable);
            dutySlider.Enable(enable);
            // Enabling restores only the parts not locked through SliderDisabled or
            // SwitchDisabled; the background image is not reset here, so SwitchOnOff must be
            // called to leave the offline image.
            if (enable)
            {
                if (!SliderDisabled)
                {
                    DisableSlider(false);
                }
                if (!SwitchDisabled)
                {
                    DisableSwitch(false);
                }
            }
            else
            {
                // Disabling ignores the lock flags and always greys out both slider and switch.
                imgBackground.ImageSource = offline;
                DisableSlider(true);
                DisableSwitch(true);
            }

        }
        /// <summary>
        /// Disable only the Slider in the control.
        /// </summary>
        /// <param name="disable">True is to disable and False to enable.</param>
        public void DisableSlider(bool disable)
        {
            dutySlider.IsEnabled = !disable;
            decreaseDuty.IsEnabled = !disable;
            increaseDuty.IsEnabled = !disable;
        }
        /// <summary>
        /// Disable only the on/off switch in the control.
        /// </summary>
        /// <param name="disable">True is to disable and False to enable.</param>
        public void DisableSwitch(bool disable)
        {
            Switch.IsEnabled = !disable;
        }

        /// <summary>
        /// Switch on/off the image of the control.
        /// </summary>
        /// <param name="isOn">True to on and False to off.</param>
        public void SwitchOnOff(bool isOn)
        {
            imgBackground.ImageSource = isOn ? on : off;
            dutySlider.SwitchOnOff(isOn);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Send the new slider value to the server.
        /// </summary>
        /// <param name="e">New Slider value.</param>
        private void SendValueToserver(object sender, double e)
        {

            // Set before sending so the refresh that arrives before the server has applied this
            // duty does not overwrite the slider.
            ignorRefresh = true;
            // The duty is sent as a numeric order bounded 0 to 100, so the slider value is
            // expected to be a percentage in that range.
            OrderPacket orderPacket = new OrderPacket(new NumericOrder(OrderKind.setDuty, 0, 100, e), pwm.Id);
            ClientSide.ClientSide.Instance.Send(MessageType.RequestPWMOrder, orderPacket);
        }
        
        /// <summary>
        /// To switch the PWM Output .
        /// </summary>
        /// <param name="enable">if True it is on else it's off.</param>
        private void SwitchOutput(bool enable)
        {
            Message request;

            if (enable)
            {
                request = new Message(MessageType.RequestPWMOrder, new OrderPacket(new Order(OrderKind.turnOn), pwm.Id));
            }
            else
            {
                request = new Message(MessageType.RequestPWMOrder, new OrderPacket(new Order(OrderKind.turnOff), pwm.Id));
            }
            ClientSide.ClientSide.Instance.Send(request);
        }

        #region Events 

        /// <summary>
        /// Event to switch the PWM output.
        /// </summary>
        private void Switch_Click(object sender, RoutedEventArgs e)
        {
            // The order sent is the opposite of the last known server state, not of the shown
            // image; a click before the next refresh sends the same order again.
            SwitchOutput(!pwm.IsOn);
        }
        private void decreaseDuty_Click(object sender, RoutedEventArgs e)
        {
            dutySlider.DecreaseDuty();
        }

        private void increaseDuty_Click(object sender, RoutedEventArgs e)
        {
            dutySlider.IncreaseDuty();
        }


        #endregion

        #endregion
    }
}
