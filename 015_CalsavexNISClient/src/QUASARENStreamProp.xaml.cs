/*
 * Shows a stream's name and location and writes name edits back into the stream: a CCTVCameraSim
 * shows its RTSP address, any other stream its path.
 */
using System.Windows.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for QUASARENStreamPropControl.xaml
    /// </summary>
    public partial class QUASARENStreamPropControl : UserControl
    {
        public Common.Stream stream;

        public Common.Stream _Stream
        {
            get { return stream; }
            set
            {
                stream = value;
                nTextBoxName.Value = stream.Name;
                // A CCTVCameraSim is also a Stream, so it must be tested first or it would show
                // Path instead of AdresRtsp.
                if (stream is CCTVCameraSim)
                    labelPath.Content = Translation.dictionary.Instance["RTSP address"] + ": " + (stream as CCTVCameraSim).AdresRtsp;
                else
                    labelPath.Content = Translation.dictionary.Instance["Path"] + ": " + stream.Path;
            }
        }

        public QUASARENStreamPropControl(Common.Stream stream) : this()
        {
            _Stream = stream;
        }

        public QUASARENStreamPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
        }

        /// <summary>
        /// Every text change goes straight into the stream, with no separate save step.
        /// </summary>
        private void nTextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            stream.Name = nTextBoxName.Value;
        }
    }
}
