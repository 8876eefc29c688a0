// Plain stand-in for the video renderer of the client's player library (NMediaElement), which is
// not to be had. It decodes and draws no video: it shows the on-screen text (camera name, state)
// on a dark area, and keeps the settings the project's code gives it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calsavex.Video.DirectShow.Controls
{
    /// <summary>
    /// A video surface that can be closed.
    /// </summary>
    public abstract class MediaElementBase : ContentControl
    {
        public bool IsClosed { get; private set; }

        public virtual void Close()
        {
            IsClosed = true;
        }
    }

    /// <summary>
    /// The renderer surface: it shows the on-screen text, the resolution note and the licence
    /// state instead of video.
    /// </summary>
    public class QuasarenVideo : MediaElementBase
    {
        private readonly TextBlock osd = new TextBlock { Foreground = Brushes.White, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4) };
        private string osdText = "";
        private bool isLicenseExpired;

        public QuasarenVideo()
        {
            Background = Brushes.Black;
            Content = osd;
        }

        /// <summary>
        /// Frames per second that all renderers of the program may draw together.
        /// </summary>
        public static int MaxTotalFPS { get; set; }

        public bool ShowResolution { get; set; }

        public bool IsLicenseExpired
        {
            get { return isLicenseExpired; }
            set { isLicenseExpired = value; Refresh(); }
        }

        public string OsdText
        {
            get { return osdText; }
            set { osdText = value ?? ""; Refresh(); }
        }

        public override void Close()
        {
            base.Close();
            osd.Text = "";
        }

        private void Refresh()
        {
            osd.Text = isLicenseExpired ? osdText + "\n(no licence)" : osdText;
        }
    }
}
