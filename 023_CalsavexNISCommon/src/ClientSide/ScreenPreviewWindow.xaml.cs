/*
 * Shows a window at a screen's top-left corner labelled with a number, owned by the client's
 * hidden window.
 */
using System.Management;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common.ClientSide;
using Utilities;
using ScreenForms = System.Windows.Forms.Screen;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Calsavex.NIS.Common.ClientSide
{
    public partial class ScreenPreviewWindow : Window
    {
        public Rectangle Bounds { get; private set; }

        public ScreenPreviewWindow(ScreenForms screen, int screenNb)
        {
            this.InitializeComponent();

            this.Bounds = screen.Bounds;
            this.Top = Bounds.Top;
            this.Left = Bounds.Left;
            ScreenNumberText.Text = string.Format("{0}", screenNb);
            this.Owner = ClientMethods.GetHiddenWindow();
        }

        /// <summary>
        /// Replaces the label with monitorNb and sets full opacity before showing. The label
        /// differs from the screen number when Screens maps a higher monitor number onto the last
        /// screen.
        /// </summary>
        public void Show(int monitorNb)
        {
            this.ScreenNumberText.Text = string.Format("{0}", monitorNb);
            this.Opacity = 1;
            this.Show();
        }


    }
}
