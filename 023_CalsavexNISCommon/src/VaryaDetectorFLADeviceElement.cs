/*
 * Draws a Varya FLA detector built around a VaryaDetector, choosing one image per redraw from
 * alarm, fault, sabotage, detection, power and sync states. Its chain matches the FLG detector
 * element except that synchronized is tested before wrongSerialNumber here.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaDetectorFLADeviceElement : AlarmableElement, IImages
    {
        public VaryaDetectorFLADeviceElement()
        {
            ImagePath = @"VaryaDetectorFLA\";
            ImageFolder = "Default";
        }

        public VaryaDetectorFLADeviceElement(VaryaDetector detector)
            : this()
        {
            appObject = detector;
        }

        /// <summary>
        /// The idle picture is the normal key.
        /// </summary>
        protected override System.Windows.Media.Imaging.BitmapImage NormalImage
        {
            get { return ObtainImage("normal"); }
        }

        /// <summary>
        /// Registers the keys RedrawAction asks for, using the full wrongSerialNumber name rather
        /// than the central unit's short one.
        /// </summary>
        protected override void InitImages()
        {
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
        }        

        /// <summary>
        /// The first active state wins: alarm, the damage group, sabotage or tamper, violation,
        /// open, armed, overvoltage, undervoltage, synchronized, wrongSerialNumber, else
        /// NormalImage. For example, a detector that is both open and armed shows open.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else
            {
                // Transmission errors and flmError have no pictures of their own and are shown as
                // damage.
                if (HasActive(State.damage) || HasActive(State.transmitionError) || HasActive(State.flmError))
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
                        // Violation has its own picture here instead of sharing AlarmImage as the
                        // area element does.
                        if (HasActive(State.violation))
                        {
                            SetImageSourceAsync(ObtainImage("violation"));
                        }
                        else
                        {
                            if (HasActive(State.open))
                            {
                                SetImageSourceAsync(ObtainImage("open"));
                            }
                            else
                            {
                                if (HasActive(State.armed))
                                {
                                    SetImageSourceAsync(ObtainImage("armed"));
                                }
                                else
                                {
                                    // Overvoltage wins over undervoltage when both are set, the
                                    // reverse of the central unit's order.
                                    if (HasActive(State.overvoltage))
                                    {
                                        SetImageSourceAsync(ObtainImage("overvoltage"));
                                    }
                                    else
                                    {
                                        if (HasActive(State.undervoltage))
                                        {
                                            SetImageSourceAsync(ObtainImage("undervoltage"));
                                        }
                                        else
                                        {
                                            // A detector reporting both synchronized and
                                            // wrongSerialNumber shows synchronized here.
                                            if (HasActive(State.synchronized))
                                            {
                                                SetImageSourceAsync(ObtainImage("synchronized"));
                                            }
                                            else
                                            {
                                                if (HasActive(State.wrongSerialNumber))
                                                {
                                                    SetImageSourceAsync(ObtainImage("wrongSerialNumber"));
                                                }
                                                else
                                                    SetImageSourceAsync(NormalImage);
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
