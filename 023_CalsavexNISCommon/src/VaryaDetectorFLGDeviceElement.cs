/*
 * Draws a Varya FLG detector built around a VaryaDetector, choosing one image per redraw from
 * alarm, fault, sabotage, detection, power and sync states. Its chain matches the FLA detector
 * element except that wrongSerialNumber is tested before synchronized.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaDetectorFLGDeviceElement : AlarmableElement, IImages
    {
        public VaryaDetectorFLGDeviceElement()
        {
            ImagePath = @"VaryaDetectorFLG\";
            ImageFolder = "Default";
        }

        public VaryaDetectorFLGDeviceElement(VaryaDetector detector)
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
        /// Registers every key that RedrawAction can request, including the full wrongSerialNumber
        /// name.
        /// </summary>
        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("armed");
            bitmapEntries.Add("violation");
            bitmapEntries.Add("synchronized");
            bitmapEntries.Add("overvoltage");
            bitmapEntries.Add("undervoltage");
            bitmapEntries.Add("wrongSerialNumber");
            bitmapEntries.Add("open");
            bitmapEntries.Add("normal");
            bitmapEntries.Add("sabotage");
            bitmapEntries.Add("damage");
        }

        /// <summary>
        /// The first active state wins: alarm, the damage group, sabotage or tamper, violation,
        /// open, armed, overvoltage, undervoltage, wrongSerialNumber, synchronized, else
        /// NormalImage. For example, an armed detector with a violation shows violation.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else
            {
                // Transmission errors and flmError are folded into the damage picture.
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
                                    // Overvoltage is tested before undervoltage, so if both are
                                    // set the overvoltage picture shows.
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
                                            // A detector reporting both wrongSerialNumber and
                                            // synchronized shows wrongSerialNumber here; the FLA
                                            // element shows synchronized in that case.
                                            if (HasActive(State.wrongSerialNumber))
                                            {
                                                SetImageSourceAsync(ObtainImage("wrongSerialNumber"));
                                            }
                                            else
                                            {
                                                if (HasActive(State.synchronized))
                                                {
                                                    SetImageSourceAsync(ObtainImage("synchronized"));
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
