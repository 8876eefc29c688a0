/*
 * Chooses the image for a monitoring-unit element from its active states, and the first matching
 * branch wins. It derives from ImageDeviceElement rather than AlarmableElement and has no alarm
 * branch. When no listed state is active it requests the "normal" entry by name.
 */
using System;
using System.Windows;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ObvariaMonitoringUnitDeviceElement : ImageDeviceElement, IImages
    {       
        public ObvariaMonitoringUnitDeviceElement()
        {	
			ImagePath = "Obvaria\\ObvariaMonitoringUnit\\";
			ImageFolder = "Default";
        }
		/// <summary>
		/// Chains to this() so the image folder is set before the monitored object is attached.
		/// </summary>
		public ObvariaMonitoringUnitDeviceElement(ObvariaMonitoringUnit monitoring) : this()
		{
			appObject = monitoring;
		}
        /// <summary>
        /// Registers the entry names that RedrawAction requests through ObtainImage.
        /// </summary>
        protected override void InitImages()
        {
            #region Entries
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("restart");
            bitmapEntries.Add("sabotage");
            bitmapEntries.Add("service");
            bitmapEntries.Add("synchBlocked");
            bitmapEntries.Add("synchronized");
            bitmapEntries.Add("unsynchronized");
            bitmapEntries.Add("synchUnblocked");
            bitmapEntries.Add("transmitionError");
            bitmapEntries.Add("wrongSerialNumber");
            bitmapEntries.Add("overvoltage");
            bitmapEntries.Add("undervoltage");
            #endregion
        }
        protected override void RedrawAction()
        {
            // Priority runs damage or flmError, sabotage or tamper, wrong serial number, service,
            // restart, synchBlocked, synchronized, transmitionError, overvoltage, then
            // undervoltage; for example service together with synchronized shows the service
            // image.
            if (HasActive(State.damage) || HasActive(State.flmError))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.sabotage) || HasActive(State.tamper))
            {
                SetImageSourceAsync(ObtainImage("sabotage"));
            }
            else if (HasActive(State.wrongSerialNumber))
            {
                SetImageSourceAsync(ObtainImage("wrongSerialNumber"));
            }
            else if (HasActive(State.service))
            {
                SetImageSourceAsync(ObtainImage("service"));
            }
            else if (HasActive(State.restart))
            {
                SetImageSourceAsync(ObtainImage("restart"));
            }
            else if (HasActive(State.synchBlocked))
            {
                SetImageSourceAsync(ObtainImage("synchBlocked"));
            }
            else if (HasActive(State.synchronized))
            {
                SetImageSourceAsync(ObtainImage("synchronized"));
            }
            else if (HasActive(State.transmitionError))
            {
                // transmitionError ranks below synchronized here, whereas the detector element
                // folds it into damage.
                SetImageSourceAsync(ObtainImage("transmitionError"));
            }
            else if (HasActive(State.overvoltage))
            {
                SetImageSourceAsync(ObtainImage("overvoltage"));
            }
            else if (HasActive(State.undervoltage))
            {
                SetImageSourceAsync(ObtainImage("undervoltage"));
            }
            else
            {
                // Uses the registered "normal" entry directly rather than a NormalImage property.
                SetImageSourceAsync(ObtainImage("normal"));
            }
        }
     }
}
