/*
 * Places a multi-stream video view on a visualization as a WPF element that draws the view's
 * division and streams. The view is found by VideoViewId in the client's QuasarenViewStorage,
 * either lazily through View or when _VideoViewId is set. Each time a view is assigned,
 * ChangeDisplay redraws it. Init must create the WPF element before ChangeDisplay can draw
 * anything.
 */
using System.Xml.Serialization;
using Calsavex.NIS.Common.Essential.Visualization.VisualElements;
using Calsavex.NIS.Common.QUASARENControls;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{
    [System.Serializable()]
    public class MultiVideoDisplay : VisualElement
    {
        public override void Init(VisualElementInitParameters initParameters)
        {
            // Created before ChangeDisplay runs, since ChangeDisplay does nothing while WPFElement
            // is null.
            WPFElement = new MultiVideoWPFElement();
            base.Init(initParameters);
            ChangeDisplay();
        }

        protected override void SetDefaultScale()
        {
            originalScaleY = (double)30 / Calsavex.NIS.Common.ClientSide.Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 3.3333333333333335;
        }

        public long VideoViewId { get; set; }
        /// <summary>
        /// Editor-facing id: setting it stores VideoViewId and, if storage holds that view, assigns
        /// View, which redraws. An unknown id leaves the old view in place.
        /// </summary>
        [XmlIgnore()]
        [UserPropertyVideoView("VideoView")]
        public long _VideoViewId
        {
            get { return VideoViewId; }
            set
            {
                VideoViewId = value;
                var tmp = ClientSide.ClientSide.Instance.QuasarenViewStorage.GetView(this.VideoViewId);
                if (tmp != null)
                {
                    this.View = tmp;
                }
            }
        }

        private VideoView videoView;
        [XmlIgnore()]
        public VideoView View
        {
            get
            {
                if (videoView == null)
                {
                    this.videoView = ClientSide.ClientSide.Instance.QuasarenViewStorage.GetView(this.VideoViewId);
                }
                return this.videoView;
            }
            set
            {
                this.videoView = value;
                this.ChangeDisplay();
            }
        }

        private void ChangeDisplay()
        {
            if (this.WPFElement != null && this.View != null)
            {
                (this.WPFElement as MultiVideoWPFElement).DrawDevision(this.View.Division, this.View.Streams);
            }
        }
    }
}
