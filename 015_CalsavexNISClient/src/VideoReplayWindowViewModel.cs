/*
 * View model for a video replay window. On construction it resolves the log's stream ids into
 * streams whose parent QUASAREN exists. It then places a display element above a play element on
 * the given canvas and selects the first stream. Selecting a stream shows it and assigns the
 * display to playback. Close releases the display back to live.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client
{
    class VideoReplayWindowViewModel : ViewModelBase
    {
        #region Properties

        public List<Stream> Streams { get; private set; }
        Stream selectedStream;
        Canvas Canvas { get; set; }
        DeviceLog Log { get; set; }

        public DisplayElement DisplayElement { get; set; }
        PlayElement PlayElement { get; set; }
        Dictionary<long, QUASAREN> quasarenCache;
        ShownPanel shownPanel;
        #endregion Properties

        #region מתודות ציבוריות
        public VideoReplayWindowViewModel(Log log, Canvas canvas)
        {
            quasarenCache = new Dictionary<long, QUASAREN>();
            // A log that is not a DeviceLog gives null here, so Streams stays empty and
            // SelectedStream stays null.
            Log = log as DeviceLog;
            Canvas = canvas;
            InitilizeStreams();
            InitializeCanvas();
            // Must run after InitializeCanvas, because the setter uses DisplayElement and
            // PlayElement.
            SelectedStream = Streams.FirstOrDefault();
        }

        public Stream SelectedStream
        {
            get
            {
                return selectedStream;
            }
            set
            {
                // Acts only when SetProperty returns true and the new value is not null, so
                // clearing the selection leaves the display as it is.
                if (SetProperty(ref selectedStream, value))
                {
                    if (selectedStream != null)
                    {
                        DisplayElement.SetDisplayedStream(value);
                        // Playback starts 2500 ms before the log's execution time; a log executed
                        // at time T replays from T minus 2.5 seconds.
                        PlayElement.MyControl.AssignCameraToPlayback(DisplayElement, Log.ExecutionDate.AddMilliseconds(-2500));
                    }
                }
            }
        }
       
        #endregion מתודות ציבוריות

        #region מטודות אשר מכילות לוגיקה
        public void Close()
        {
             // Reverses the playback assignment made in the SelectedStream setter.
             PlayElement.MyControl.ReleaseCameraToLive(DisplayElement);
           
        }

        private QUASAREN GetQuasaren(long id)
        {
            // Null results are cached too, so a missing QUASAREN is requested only once per parent id.
            if (!quasarenCache.TryGetValue(id, out QUASAREN quasaren))
            {
                quasaren = MessagesSender.Instance.GetAppObject(id) as QUASAREN;
                quasarenCache.Add(id, quasaren);
            }
            return quasaren;
        }

        /// <summary>
        /// Keeps the order of Log.StreamIds and skips ids that do not resolve to a Stream. Streams
        /// is empty, not null, when Log or its ids are absent.
        /// </summary>
        void InitilizeStreams()
        {
            Streams = new List<Stream>();
            if (Log != null)
            {
                if (Log.StreamIds != null && Log.StreamIds.Count > 0)
                {
                    foreach (long streamId in Log.StreamIds)
                    {
                        Stream stream = MessagesSender.Instance.GetAppObject(streamId) as Stream;
                        // A stream is listed only if it and its parent QUASAREN both resolve.
                        if (stream != null && GetQuasaren(stream.ParentId) != null)
                            Streams.Add(stream);
                    }
                }
            }
        }

     

        /// <summary>
        /// The play element keeps its fixed height at the bottom and the display takes the rest.
        /// For an 800x600 size with a play height of 260, the display is 800x340 and the play
        /// element starts at top 340.
        /// </summary>
        public void RefreshCanvas(Size size)
        {
                DisplayElement.Width = size.Width;
                DisplayElement.Height = size.Height - PlayElement.Height;
                PlayElement.Top = DisplayElement.Height;
                PlayElement.Width = size.Width;
        }
        void InitializeCanvas()
        {
            PlayElement = new PlayElement()
            {
                Height = 260
            };
            DisplayElement = new DisplayElement()
            {
                _ShowResolution = true
            };
            // Both elements share one ShownPanel on the canvas, and each element then receives
            // that panel through InitForVideoReplayWindow.
            shownPanel = new ShownPanel(Canvas, new VisualElement[] { DisplayElement, PlayElement });
            PlayElement.InitForVideoReplayWindow(shownPanel);
            DisplayElement.InitForVideoReplayWindow(shownPanel);
        }
       
        #endregion מטודות אשר מכילות לוגיקה
    }
}
