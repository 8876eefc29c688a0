/*
 * Shows an output as an icon from the Bellarel\BellarelOutput image set, where the off picture
 * doubles as the normal one. RedrawAction checks damage first, then the on state, and falls back
 * to NormalImage.
 */
using Calsavex.NIS.Common.Essential.Visualization;
using System.Windows.Media.Imaging;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Bellarel output icon; normal is the off picture.
    /// </summary>
    [System.Serializable()]
    public class BellarelOutputDeviceElement : AlarmableElement, IImages
    {        
        public BellarelOutputDeviceElement()
        {
            ImagePath = "Bellarel\\BellarelOutput\\";
            ImageFolder = "Default";          
        }
        public BellarelOutputDeviceElement(BellarelOutput detector) : this()
        {
            appObject = detector;
        }

        /// <summary>
        /// RedrawAction's fallback, and any other reader of NormalImage, gets the off picture,
        /// since no normal key is registered in InitImages.
        /// </summary>
        protected override BitmapImage NormalImage { get { return ObtainImage("off"); } }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("off");
            bitmapEntries.Add("on");
            bitmapEntries.Add("damage");          
        }
        /// <summary>
        /// The connection state is not consulted here; only damage and on decide the picture.
        /// </summary>
        protected override void RedrawAction()
        {           
            if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
                return;
            }
            if (HasActive(State.on))
            {
                SetImageSourceAsync(ObtainImage("on"));
                return;
            }
            SetImageSourceAsync(NormalImage);            
        }
    }
}
