/*
 * Chooses the image for a central-unit element from its active states, and the first matching
 * branch of RedrawAction decides. The image location is set in the constructor. InitImages
 * registers each name RedrawAction passes to ObtainImage, so a new branch needs its name added
 * there too.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Logs.Enum;
using Calsavex.NIS.Common.ClientSide;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ObvariaCentralUnitDeviceElement : AlarmableElement, IImages
    {
        protected List<Order> settingOrders;
        public ObvariaCentralUnitDeviceElement()
        {
			ImagePath = "Obvaria\\ObvariaCentralUnit\\";
			ImageFolder = "Default";
        }
		/// <summary>
		/// Chains to this() so ImagePath and ImageFolder are set before appObject is assigned.
		/// </summary>
		public ObvariaCentralUnitDeviceElement(ObvariaCentralUnit central) : this()
		{
			appObject = central;
		}
        protected override void RedrawAction()
        {
            // Priority runs alarm, damage, sabotage or tamper, fleError, flmError, undervoltage,
            // overvoltage, wrong serial number, then synchronized; for example undervoltage
            // together with synchronized shows the undervoltage image.
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.sabotage) || HasActive(State.tamper))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
            }
            else if (HasActive(State.fleError))
            {
                SetImageSourceAsync(ObtainImage("fleError"));
            }
            else if (HasActive(State.flmError))
            {
                SetImageSourceAsync(ObtainImage("flmError"));

            }
            else if (HasActive(State.undervoltage))
            {
                SetImageSourceAsync(ObtainImage("undervoltage"));

            }
            else if (HasActive(State.overvoltage))
            {
                SetImageSourceAsync(ObtainImage("overvoltage"));

            }
            else if (HasActive(State.wrongSerialNumber))
            {
                // The state is wrongSerialNumber but the entry name is wrongSN, matching the name
                // registered in InitImages.
                SetImageSourceAsync(ObtainImage("wrongSN"));
            }
            else if (HasActive(State.synchronized))
            {
                SetImageSourceAsync(ObtainImage("synchronized"));
            }
            else
            {
                // NormalImage is not overridden here, so the base class decides which image this
                // is.
                SetImageSourceAsync(NormalImage);
            }
        }
        protected override void InitImages()
        {
            #region Entries
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("fleError");
            bitmapEntries.Add("flmError");
            bitmapEntries.Add("sabotage");
            bitmapEntries.Add("overvoltage");
            bitmapEntries.Add("synchronized");
            bitmapEntries.Add("undervoltage");
            bitmapEntries.Add("wrongSN");
            #endregion
        }
        
    }
}
