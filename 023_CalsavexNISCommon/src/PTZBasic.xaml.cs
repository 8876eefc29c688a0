/*
 * Holds the basic PTZ buttons for zoom, focus and iris, plus a video display combo box. Owners can
 * hook mouse-up on the panel and each button, resize it through BasicHeight, and enable its parts
 * in one call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Interaction logic for PTZBasic.xaml
    /// </summary>
    public partial class PTZBasic : UserControl
    {
        #region Scale {get;set;}
        private double scale;
        #endregion

        public PTZBasic()
        {
            this.InitializeComponent();
            // BasicHeight uses this ratio. Setting it to 403 makes the viewbox 533 high, and
            // reading it back gives 403.
            this.scale = 403/(double)533;
        }

        public void AttachMouseUpHandler(MouseButtonEventHandler handler)
        {
            this.MouseUp += handler;

            this.ZoomInButton.PreviewMouseUp += handler;
            this.ZoomOutButton.PreviewMouseUp += handler;

            this.FocusInButton.PreviewMouseUp += handler;
            this.FocusOutButton.PreviewMouseUp += handler;

            this.IrisInButton.PreviewMouseUp += handler;
            this.IrisOutButton.PreviewMouseUp += handler;
        }

        #region Height {get;set;}
        public double BasicHeight
        {
            get
            {
                return this.ViewboxBasic.Height * this.scale;
            }
            set
            {
                this.ViewboxBasic.Height = value / this.scale;
            }
        }
        #endregion

        /// <summary>
        /// Every direct child of gridBasic takes the first flag, except the video displays combo
        /// box, which takes the second. Elements nested deeper follow their parent's state.
        /// </summary>
        public void Enable(bool enable, bool enableVideoDisplaysCombobox)
        {
            foreach (UIElement element in this.gridBasic.Children)
            {
                if (element == this.ComboBoxVideoDisplays)
                {   //We have to do this way because binding in xaml does not work
                    element.IsEnabled = enableVideoDisplaysCombobox;
                }
                else
                {
                    element.IsEnabled = enable;
                }
            }
        }
    }
}
