/*
 * Displays a Hartmann device as an image whose colour follows its door state. InitImages binds
 * each image key to an explicit PNG file name in HartmannElement\Default, and RedrawAction chooses
 * among those keys. The checks run in order: open too long, then open, and otherwise connected.
 */
namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class HartmannElement : ImageDeviceElement, IImages
    {
        protected override void RedrawAction()
        {
            // openToLong is tested before open, so a door open too long shows red.png even if the
            // open state is also active.
            if (HasActive(State.openToLong))
                SetImageSourceAsync(ObtainImage("openedToLong"));
            else if (HasActive(State.open))
                SetImageSourceAsync(ObtainImage("opened"));
            else
                SetImageSourceAsync(ObtainImage("connected"));
        }

        /// <summary>
        /// Each key is mapped to a named file, for example "opened" to greenOpen.png. noCom is
        /// registered without a file name.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("connected", "green.png");
            bitmapEntries.Add("opened", "greenOpen.png");
            bitmapEntries.Add("openedToLong", "red.png");
        }

        public HartmannElement()
        {
            ImagePath = @"HartmannElement\";
            ImageFolder = "Default";
        }
        
        public HartmannElement(Hartmann central) : this()
        {
            appObject = central;
        }
    }
}
