// Plain stand-in for the video view layout editor of the client's player library (NMediaElement),
// which is not to be had. It draws no layout and holds no marked area, so turning the area into a
// stream changes nothing; the client's drop behaviour can attach to it.
using System.Windows.Controls;

namespace Calsavex.Video.Core.Controls
{
    /// <summary>
    /// The surface on which a video view's cells are laid out.
    /// </summary>
    public class VideoViewEditPanel : Grid
    {
        /// <summary>
        /// Makes the marked area a stream cell; with no area marked nothing happens.
        /// </summary>
        public void FromAreaToStream()
        {
        }
    }
}
