/*
 * Joystick pad that draws a movable knob (Nipple) inside an outer circle. Its background swaps
 * between two XAML images as the control is enabled or disabled. Loaded and CenterNipple put the
 * knob at its rest margin of 80,80. DrawSmallElipse moves it to a point given relative to
 * OuterCircle. JoystickHeight sizes the viewbox, and CenterRadius reports a fixed 90.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Interaction logic for PTZJoystick.xaml
    /// </summary>
    public partial class PTZJoystick : UserControl
    {
        #region Scale {get;set;}
        private double scale;
        #endregion

        private ImageSource active;
        private ImageSource unactive;

        public PTZJoystick()
        {
            this.InitializeComponent();

            this.active = (ImageSource)this.Resources["active"];   //Defined in xaml 
            this.unactive = (ImageSource)this.Resources["unactive"];
            // With scale 1, JoystickHeight reads and writes the viewbox height unchanged.
            this.scale = 1; //default     
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.CenterNipple();
        }

        public void CenterNipple()
        {
            this.Nipple.Margin = new Thickness(80, 80, 0, 0);
        }

        

        /// <summary>
        /// Converts a point relative to OuterCircle into the knob's top-left margin, so the knob's
        /// centre lands on the point. For example, with an OuterCircle left margin of 10 and a knob
        /// width of 20, p.X of 90 gives a left margin of 90.
        /// </summary>
        public void DrawSmallElipse(Point p)
        {
            this.Nipple.Margin = new Thickness(p.X+this.OuterCircle.Margin.Left-this.Nipple.Width/2, p.Y+this.OuterCircle.Margin.Top-this.Nipple.Height/2,0,0);
        }

        private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsEnabled)
            {
                this.Nipple.Visibility = Visibility.Visible;
                this.imgBackground.ImageSource = this.active;
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the knob's layout space, so the pad does not
                // shift when it is disabled.
                this.Nipple.Visibility = Visibility.Hidden;
                this.imgBackground.ImageSource = this.unactive;
            }
        }

        public void AttachMouseUpHandler(MouseButtonEventHandler handler)
        {
            this.MouseUp += handler;
        }

        #region JoystickHeight {get;set;}
        public double JoystickHeight
        {
            get
            {
                return this.ViewboxJoystick.Height * this.scale;
            }
            set
            {
                this.ViewboxJoystick.Height = value / this.scale;
            }
        }
        #endregion

        #region CenterRadius {get;}
        /// <summary>
        /// The radius is a constant and does not follow JoystickHeight.
        /// </summary>
        public double CenterRadius
        {
            get
            {
                return 90;
            }
        }
        #endregion
    }
}
