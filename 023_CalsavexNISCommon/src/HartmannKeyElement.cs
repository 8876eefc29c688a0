/*
 * Displays a Hartmann key as a coloured image chosen from its on and authenticated states. The
 * images come from HartmannKeyElement\Default, with each key mapped to a named PNG file. The
 * redraw checks the combinations in a fixed order.
 */
namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class HartmannKeyElement : ImageDeviceElement, IImages
    {
        protected override void RedrawAction()
        {
            // On but not authenticated shows red, on and authenticated shows green, and notOn
            // shows blue. Anything else, including no active state, falls back to the dark grey
            // connected image.
            if (HasActive(State.on) && (!HasActive(State.authenticated)))
                SetImageSourceAsync(ObtainImage("notAuthenticated"));
            else if (HasActive(State.on) && HasActive(State.authenticated))
                SetImageSourceAsync(ObtainImage("on"));
            else if (HasActive(State.notOn))
                SetImageSourceAsync(ObtainImage("notOn"));
            else
                SetImageSourceAsync(ObtainImage("connected"));
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("connected", "darkgray.png");
            bitmapEntries.Add("on", "green.png");
            bitmapEntries.Add("notOn", "blue.png");
            bitmapEntries.Add("notAuthenticated", "red.png");
        }

        public HartmannKeyElement()
        {
            ImagePath = @"HartmannKeyElement\";
            ImageFolder = "Default";
        }
        public HartmannKeyElement(HartmannKey key) : this()
        {
            appObject = key;
        }
    }
}
