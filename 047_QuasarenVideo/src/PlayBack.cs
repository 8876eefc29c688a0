using System;
using System.Collections.Generic;

namespace Quasaren.Video
{
    /// <summary>
    /// The playback controls of a video view (see CamParams.PlayBackControl).
    /// </summary>
    [Serializable]
    public class PlayBack
    {
    }

    /// <summary>
    /// The texts drawn over a video view, each with its position and colour.
    /// </summary>
    public class OsdTextList : List<CamParams.VideoText>
    {
    }
}
