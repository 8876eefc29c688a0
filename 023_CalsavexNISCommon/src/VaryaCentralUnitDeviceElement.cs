/*
 * Draws a Varya central unit built around a VaryaCentralUnit, picking one image per redraw from a
 * long priority chain of alarm, fault, power and sync states. The keys that RedrawAction gives to
 * ObtainImage are the ones InitImages registers, and the two lists must stay in step.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VaryaCentralUnitDeviceElement : AlarmableElement, IImages
    {
        protected List<Order> settingOrders;

        public VaryaCentralUnitDeviceElement()
        {
            ImagePath = @"VaryaCentralUnit\";
            ImageFolder = "Default";
        }

        public VaryaCentralUnitDeviceElement(VaryaCentralUnit central)
            : this()
        {
            appObject = central;
        }
        
 
        /// <summary>
        /// The first active state wins, in the order alarm, damage, sabotage or tamper, fleError,
        /// flmError, undervoltage, overvoltage, wrongSerialNumber, synchronized. For example, a
        /// unit with both undervoltage and synchronized active shows undervoltage. With none active
        /// it falls back to the inherited NormalImage, which this class does not override.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else
            {
                if (HasActive(State.damage))
                {
                    SetImageSourceAsync(ObtainImage("damage"));
                }
                else
                {
                    // Tamper shares the sabotage picture.
                    if (HasActive(State.sabotage) || HasActive(State.tamper))
                    {
                        SetImageSourceAsync(ObtainImage("sabotage"));
                    }
                    else
                    {
                        if (HasActive(State.fleError))
                        {
                            SetImageSourceAsync(ObtainImage("fleError"));
                        }
                        else
                        {
                            if (HasActive(State.flmError))
                            {
                                SetImageSourceAsync(ObtainImage("flmError"));
                            }
                            else
                            {
                                if (HasActive(State.undervoltage))
                                {
                                    SetImageSourceAsync(ObtainImage("undervoltage"));
                                }
                                else
                                {
                                    // Undervoltage is tested before overvoltage, so if both are
                                    // flagged the undervoltage picture shows.
                                    if (HasActive(State.overvoltage))
                                    {
                                        SetImageSourceAsync(ObtainImage("overvoltage"));
                                    }
                                    else
                                    {
                                        // State.wrongSerialNumber is drawn with the short key
                                        // wrongSN, which is the name InitImages registers.
                                        if (HasActive(State.wrongSerialNumber))
                                        {
                                            SetImageSourceAsync(ObtainImage("wrongSN"));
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

        /// <summary>
        /// Every key RedrawAction requests is listed here. A state added to the chain needs its key
        /// added as well.
        /// </summary>
        protected override void InitImages()
        {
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
        }
    }
}
