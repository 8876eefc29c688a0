/*
 * Picks the image for an area element from its active states, and the first matching branch of
 * RedrawAction wins. The constructor sets ImagePath and ImageFolder, and InitImages registers the
 * entry names that ObtainImage looks up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ObvariaAreaElement : AlarmableElement, IImages
    {
        public ObvariaAreaElement()
        {
			ImagePath = "Obvaria\\ObvariaArea\\";
			ImageFolder = "Default";
        }
		/// <summary>
		/// Chains to the parameterless constructor so the image location is set before the app
		/// object is attached.
		/// </summary>
		public ObvariaAreaElement(ObvariaArea exp) : this()
		{
			appObject = exp;
		}

		protected override BitmapImage NormalImage
		{
			get { return ObtainImage("normal"); }
		}
		protected override void InitImages()
		{
			#region Entries
			bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("armed");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("sabotage");
			#endregion
		}
        protected override void RedrawAction()
        {
            // Alarm and violation both show AlarmImage, so with alarm and armed both active the
            // alarm branch wins. Sabotage or tamper only count when none of the earlier states are
            // active.
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.violation))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.armed))
            {
                SetImageSourceAsync(ObtainImage("armed"));
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.sabotage)|| HasActive(State.tamper))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
    }
}
