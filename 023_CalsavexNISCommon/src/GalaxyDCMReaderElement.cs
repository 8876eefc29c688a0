/*
 * Shows a GalaxyDCMReader on a synoptic with a single image.
 */
using Calsavex.NIS.Common.Essential;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Represents visual appearance of a reader on synoptics
    /// </summary>
    [System.Serializable()]
    public class GalaxyDCMReaderElement: ImageDeviceElement, IImages
    {
        protected override void RedrawAction()
        {
            // No state is checked here; every redraw sets the normal image.
            this.SetImageSourceAsync(this.ObtainImage("normal"));
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
        }

        public GalaxyDCMReaderElement() : base()
        {
            this.ImagePath = "GalaxyDCMReader\\";
            this.ImageFolder = "Default";

        }

        public GalaxyDCMReaderElement(GalaxyDCMReader reader)
            : this()
        {
            appObject = reader;
        }
    }
}
