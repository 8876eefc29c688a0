using System;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Playback bar of a panel: a time line of the recordings of the cameras shown on the panel's
    /// displays, with the player buttons. It plays back the display chosen by DisplayId, and a
    /// display switched to playback or back to live by its own buttons is taken in or let go.
    /// </summary>
    [Serializable]
    public class PlayElement : VisualElement, IAngleHidden
    {
        public PlayElement() : base() { }

        public PlayElement(bool generateId) : base(generateId) { }

        /// <summary>
        /// Id of the display element played back.
        /// </summary>
        public long DisplayId { get; set; }

        [XmlIgnore]
        [IgnoreDataMember]
        public PlayControl MyControl
        {
            get { return WPFElement as PlayControl; }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            WPFElementInitialization();
            base.Init(initParameters);
        }

        protected override void WPFElementInitialization()
        {
            if (WPFElement == null)
            {
                WPFElement = new PlayControl();
            }
            MyControl.CurrentPlayElement = this;
        }

        /// <summary>
        /// The display's camera goes into playback at the time line's position.
        /// </summary>
        internal void SetPlaybackCamera(DisplayElement display)
        {
            if (MyControl != null)
            {
                MyControl.SetCameraToPlayback = display;
            }
        }

        /// <summary>
        /// The display's camera goes back to live view.
        /// </summary>
        internal void SetLiveCamera(DisplayElement display)
        {
            if (MyControl != null)
            {
                MyControl.ReleaseCameraToLive(display);
            }
        }

        internal override void Unload()
        {
            if (MyControl != null)
            {
                MyControl.Release();
            }
        }

        protected override ToolTip GetToolTip()
        {
            return ZonesHelper.GetToolTip(ToString());
        }

        protected override void SetDefaultScale()
        {
            originalScaleY = 150.0 / ClientSide.Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 6;
        }
    }
}
