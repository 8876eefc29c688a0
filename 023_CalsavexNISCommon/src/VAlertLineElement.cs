/*
 * Shows a line as an icon from the VAlertLine image set: the sabotage picture while that state is
 * active, otherwise NormalImage.
 */
using Calsavex.NIS.Common.Essential.Visualization;

namespace Calsavex.NIS.Common
{
	[System.Serializable()]
    public class VAlertLineElement : AlarmableElement, IImages
    {
        public VAlertLineElement()
        {
            ImagePath = "VAlertLine\\";
            ImageFolder = "Default";            
        }
        public VAlertLineElement(VAlertLine line) : this()
        {
            appObject = line;
        }            
        /// <summary>
        /// Only sabotage is checked; the connection and alarm states do not change the picture
        /// here.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.sabotage))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
                return;
            }
            SetImageSourceAsync(NormalImage);
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("sabotage");
        }      
    }
}
