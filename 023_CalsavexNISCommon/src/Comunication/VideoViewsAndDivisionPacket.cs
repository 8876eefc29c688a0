/*
 * Carries lists of video views and video division templates as public fields, which are null until
 * assigned.
 */
using Calsavex.NIS.Common.QUASARENControls;
using System;
using System.Collections.Generic;
using Calsavex.Video.Core.Template;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class VideoViewsAndDivisionPacket
    {
        public List<VideoView> VideoViews;
        public List<VideoDivisionTemplate> VideoDivision;
    }
}
