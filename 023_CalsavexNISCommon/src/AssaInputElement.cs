/*
 * Shows a system input as an icon from the AssaInput image set. RedrawAction reads the connection,
 * sabotage, damage and on states, and InitImages supplies the five matching pictures. DevChanged
 * keeps the element bound to the newest copy of its input.
 */
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{
	[System.Serializable()]
    public class AssaInputElement : ImageDeviceElement, IImages
    {
        public AssaInputElement()
        {
            ImagePath = "AssaInput\\";
            ImageFolder = "Default";
        }
        public AssaInputElement(AssaInput input) : this()
        {
            appObject = input;
        }
        public override void DevChanged(AppObject ob)
        {
            if (ob != null)
            {
                if (_AppObject?.Id == ob.Id)
                {
                    _AppObject = ob;
                }
            }
        }
        /// <summary>
        /// Priority is noCom, sabotage, damage, then the on state. An active on state shows closed
        /// and an inactive one shows open. For example, a connected input with no tamper or fault
        /// and its on state inactive shows Open.png.
        /// </summary>
        protected override void RedrawAction()
        {
            if (!HasActive(State.connected))
            {
                SetImageSourceAsync(ObtainImage("noCom"));
                return;
            }
            if (HasActive(State.sabotage))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
                return;
            }
            if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
                return;
            }
            if (HasActive(State.on))
            {
                SetImageSourceAsync(ObtainImage("closed"));
                return;
            }
            if (!HasActive(State.on))
            {
                SetImageSourceAsync(ObtainImage("open"));
                return;
            }
        }
        /// <summary>
        /// The damage key maps to Fault.png and the sabotage key to Tamper.png.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom", "Unknown.png");
            bitmapEntries.Add("closed", "Closed.png");
            bitmapEntries.Add("open", "Open.png");
            bitmapEntries.Add("sabotage", "Tamper.png");
            bitmapEntries.Add("damage", "Fault.png");
        }
    }
}
