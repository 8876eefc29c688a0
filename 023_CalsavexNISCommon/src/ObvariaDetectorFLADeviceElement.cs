/*
 * Chooses the image for a detector element from its active states, taking the first matching
 * branch of RedrawAction. The constructor fixes the image folder, and InitImages registers the
 * entry names that the ObtainImage calls here use.
 */
using System;
using System.Windows;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ObvariaDetectorFLADeviceElement : AlarmableElement, IImages
    {
        public ObvariaDetectorFLADeviceElement()
        {
			ImagePath = "Obvaria\\ObvariaDetectorFLA\\";
			ImageFolder = "Default";
        }
		public ObvariaDetectorFLADeviceElement(ObvariaDetector detector) : this()
		{
			appObject = detector;
		}
		/// <summary>
		/// Overridden to load the "normal" entry from this element's own folder.
		/// </summary>
		protected override System.Windows.Media.Imaging.BitmapImage NormalImage
		{
			get { return ObtainImage("normal");	}
		}
		/// <summary>
		/// The entry names here are the strings RedrawAction passes to ObtainImage.
		/// </summary>
		protected override void InitImages()
        {
            #region Entries
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("armed");
            bitmapEntries.Add("synchronized");
            bitmapEntries.Add("overvoltage");
            bitmapEntries.Add("undervoltage");
            bitmapEntries.Add("violation");
            bitmapEntries.Add("wrongSerialNumber");
            bitmapEntries.Add("open");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("sabotage");
            bitmapEntries.Add("damage");

            #endregion

        }
        protected override void RedrawAction()
        {
            // After alarm the order is the damage group, sabotage or tamper, violation, open,
            // armed, overvoltage, undervoltage, synchronized, then wrong serial number. A
            // violating armed detector therefore shows the violation image, not armed.
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.damage) || HasActive(State.transmitionError) || HasActive(State.flmError))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.sabotage) || HasActive(State.tamper))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
            }
            else if (HasActive(State.violation))
            {
                // Unlike the area element, violation has its own image here rather than
                // AlarmImage.
                SetImageSourceAsync(ObtainImage("violation"));
            }
            else if (HasActive(State.open))
            {
                SetImageSourceAsync(ObtainImage("open"));
            }
            else if (HasActive(State.armed))
            {
                SetImageSourceAsync(ObtainImage("armed"));
            }
            else if (HasActive(State.overvoltage))
            {
                SetImageSourceAsync(ObtainImage("overvoltage"));
            }
            else if (HasActive(State.undervoltage))
            {
                SetImageSourceAsync(ObtainImage("undervoltage"));
            }
            else if (HasActive(State.synchronized))
            {
                SetImageSourceAsync(ObtainImage("synchronized"));
            }
            else if (HasActive(State.wrongSerialNumber))
            {
                SetImageSourceAsync(ObtainImage("wrongSerialNumber"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
    }
}
