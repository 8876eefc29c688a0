/*
 * Shows a camera stream on a display element of a client application. It carries the zoom, the
 * monitor number and the fullscreen options. Execute resolves Stream from streamID just before the
 * command is sent.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ShowVideoOnCameraDisplayReaction : ApplicationReaction
    {
        public ShowVideoOnCameraDisplayReaction()
            : base()
        {

        }

        public long displayElementID { get; set; }
        public long streamID { get; set; }
        public double? Zoom { get; set; }
        public int MonitorNb { get; set; }

        /// <summary>
        /// Zoom is stored as a percentage and converted to a scale factor. For example, 150 gives
        /// 1.5, and a null Zoom gives 1, meaning no zoom.
        /// </summary>
        public double ZoomValue
        {
            get
            {
                if (Zoom.HasValue)
                {
                    return Zoom.Value / 100.0;
                }
                return 1;
            }
        }

        public Stream Stream { get; set; }
        public bool FullscreenMode { get; set; }
        public int TimeToDisableFullscreen { get; set; }

        public override void Execute(object source)
        {
            // When streamID does not resolve to a Stream, Stream becomes null, and the command is
            // still sent.
            this.Stream = AppObjects.Instance.GetAppObjectById(streamID) as Stream;
            base.Execute(source);
        }

    }
}
