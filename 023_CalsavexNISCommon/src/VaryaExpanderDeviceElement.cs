/*
 * Shows an expander as an icon from the VaryaExpander image set. RedrawAction picks it from the
 * fault and supply states, using the seven keys registered in InitImages.
 */
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Class represents Varya expander device element for visualization.
    /// </summary>
    [System.Serializable()]
    public class VaryaExpanderDeviceElement : ImageDeviceElement, IImages
    {
        public VaryaExpanderDeviceElement()
        {
            ImagePath = "VaryaExpander\\";
            ImageFolder = "Default";
        }
        public VaryaExpanderDeviceElement(VaryaExpander exp) : this()
        {
            appObject = exp;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("sabotage");
            bitmapEntries.Add("undervoltage");
            bitmapEntries.Add("overvoltage");
            bitmapEntries.Add("wrongSN");
        }

        /// <summary>
        /// The first match wins, in the order damage, sabotage or tamper, undervoltage,
        /// overvoltage, wrong serial number, normal. For example, an expander that is both tampered
        /// and undervolted shows sabotage. Either sabotage or tamper on its own selects that
        /// picture. The connection state is not checked here.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
                return;
            }
            if (HasActive(State.sabotage) || HasActive(State.tamper))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
                return;
            }
            if (HasActive(State.undervoltage))
            {
                SetImageSourceAsync(ObtainImage("undervoltage"));
                return;
            }
            if (HasActive(State.overvoltage))
            {
                SetImageSourceAsync(ObtainImage("overvoltage"));
                return;
            }
            if (HasActive(State.wrongSerialNumber))
            {
                SetImageSourceAsync(ObtainImage("wrongSN"));
                return;
            }
            SetImageSourceAsync(ObtainImage("normal"));
        }
    }
}
