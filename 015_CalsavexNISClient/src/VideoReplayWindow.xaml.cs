/*
 * Hosts video replay in a tool window. The log-taking constructor builds a view model around the
 * canvas and hooks the media element's full-screen event, so focus returns to the canvas when full
 * screen ends. Canvas size changes go to the view model, closing the window closes the view model,
 * and Escape closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using forms = System.Windows.Forms;

using ContentAlignment = System.Drawing.ContentAlignment;
using Point = System.Windows.Point;

namespace Calsavex.NIS.Client
{
    public partial class VideoReplayWindow : ToolWindowBase
    {
        public VideoReplayWindow ()
        {
            InitializeComponent();
        }

        void OnChangeFullScreen (object sender, Video.MediaFoundation.VideoFullScreenChangeEventArgs e)
        {
            if (!e.FullScreen)
            {
                canvas.Focus();
            }
        }

        public VideoReplayWindow (Common.Log log) : this()
        {
            // The view model gets the canvas to draw the video into.
            ViewModel = new VideoReplayWindowViewModel(log, canvas);

            // Each link of the chain is checked for null before the handler is attached.
            if (ViewModel != null &&
                ViewModel.DisplayElement != null &&
                ViewModel.DisplayElement.VideoControl != null &&
                ViewModel.DisplayElement.VideoControl.MediaElement != null)
            {
                ViewModel.DisplayElement.VideoControl.MediaElement.OnChangeFullScreen += OnChangeFullScreen;
            }

            DataContext = ViewModel;
        }

        VideoReplayWindowViewModel ViewModel { get; set; }

        protected override void OnClosed(EventArgs e)
        {
            ViewModel.Close();

            base.OnClosed(e);
        }

        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The canvas is pinned to its new size before the view model redraws at that size.
            canvas.Width = e.NewSize.Width;
            canvas.Height = e.NewSize.Height;
            ViewModel.RefreshCanvas(e.NewSize);
        }

        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DoClose();
            }
        }
    }
}
