/*
 * Shows an output as an icon from the VaryaOutput image set, choosing sabotage, on or normal in
 * RedrawAction.
 */
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Element to represent Varya output device
    /// </summary>
	[System.Serializable()]
    public class VaryaOutputDeviceElement : ImageDeviceElement, IImages
    {
        public VaryaOutputDeviceElement()
        {
            ImagePath = "VaryaOutput\\";
            ImageFolder = "Default";
        }
        public VaryaOutputDeviceElement(VaryaOutput exp) : this()
        {
            appObject = exp;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("on");
            bitmapEntries.Add("sabotage");

        }

        /// <summary>
        /// Sabotage is tested first, then damage or flmError, which also show the sabotage picture
        /// because no separate fault key is registered. For example, an output that is on with
        /// flmError active shows sabotage, not on.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.sabotage))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
                return;
            }
            if (HasActive(State.damage) || HasActive(State.flmError))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
                return;
            }
            if (HasActive(State.on))
            {
                SetImageSourceAsync(ObtainImage("on"));
                return;
            }
            SetImageSourceAsync(ObtainImage("normal"));
        }
    }
}
