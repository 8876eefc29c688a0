/*
 * Draws a Varya monitoring unit built around a VaryaMonitoringUnit. It derives from
 * ImageDeviceElement and has no alarm step. Each redraw walks a chain of fault, service, sync and
 * power states and shows the first active one, or normal. There is no connected or noCom step, so
 * connection state alone does not change the picture.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaMonitoringUnitDeviceElement : ImageDeviceElement, IImages
    {
        public VaryaMonitoringUnitDeviceElement()
        {
            ImagePath = @"VaryaMonitoringUnit\";
            ImageFolder = "Default";
        }

        public VaryaMonitoringUnitDeviceElement(VaryaMonitoringUnit monitoring)
            : this()
        {
            appObject = monitoring;
        }


        /// <summary>
        /// Every key RedrawAction can request is registered here.
        /// </summary>
        protected override void InitImages()
        {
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
        }

        /// <summary>
        /// The order is damage or flmError, sabotage or tamper, wrongSerialNumber, service,
        /// restart, synchBlocked, synchronized, transmitionError, overvoltage, undervoltage. For
        /// example, a unit that is synchronized and also has a transmission error shows
        /// synchronized, because synchronized is tested first.
        /// </summary>
        protected override void RedrawAction()
        {           
            // flmError shares the damage picture.
            if (HasActive(State.damage) || HasActive(State.flmError))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else
            {
                if (HasActive(State.sabotage) || HasActive(State.tamper))
                {
                    SetImageSourceAsync(ObtainImage("sabotage"));
                }
                else
                {
                    if (HasActive(State.wrongSerialNumber))
                    {
                        SetImageSourceAsync(ObtainImage("wrongSerialNumber"));
                    }
                    else
                    {
                        if (HasActive(State.service))
                        {
                            SetImageSourceAsync(ObtainImage("service"));
                        }
                        else
                        {
                            if (HasActive(State.restart))
                            {
                                SetImageSourceAsync(ObtainImage("restart"));
                            }
                            else
                            {
                                // synchBlocked outranks synchronized, so a blocked unit shows
                                // synchBlocked even when it is also synchronized.
                                if (HasActive(State.synchBlocked))
                                {
                                    SetImageSourceAsync(ObtainImage("synchBlocked"));
                                }
                                else
                                {
                                    if (HasActive(State.synchronized))
                                    {
                                        SetImageSourceAsync(ObtainImage("synchronized"));
                                    }
                                    else
                                    {
                                        // Here transmitionError has its own picture, while the
                                        // detector elements fold it into damage.
                                        if (HasActive(State.transmitionError))
                                        {
                                            SetImageSourceAsync(ObtainImage("transmitionError"));
                                        }
                                        else
                                        {
                                            if (HasActive(State.overvoltage))
                                            {
                                                SetImageSourceAsync(ObtainImage("overvoltage"));
                                            }
                                            else
                                            {
                                                // The final fallback loads the normal key directly
                                                // and does not go through a NormalImage getter.
                                                if (HasActive(State.undervoltage))
                                                {
                                                    SetImageSourceAsync(ObtainImage("undervoltage"));
                                                }
                                                else
                                                    SetImageSourceAsync(ObtainImage("normal"));
                                            }
                                        }
                                    }   
                                }
                            }
                        }                        
                    }
                }
            }
        }
    }
}
