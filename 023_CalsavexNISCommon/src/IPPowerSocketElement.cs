/*
 * Displays an IP power socket bound to a CommonSystem object, with its pictures taken from
 * IPPowerSocket\Default. Its redraw always requests the "connected" image, whatever states are
 * active.
 */
namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class IPPowerSocketElement : ImageDeviceElement, IImages
    {
        protected override void RedrawAction()
        {
            SetImageSourceAsync(ObtainImage("connected"));
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("connected");
        }
        
        public IPPowerSocketElement()
        {
            ImagePath = @"IPPowerSocket\";
            ImageFolder = "Default";
        }

        public IPPowerSocketElement(CommonSystem central)
            : this()
        {
            appObject = central;
        }
    }
}
