/*
 * Holds four integer image adjustments (brightness, contrast, hue and saturation) that a property
 * grid shows through ColorAdjustConverter and the named UI editors. Each property setter raises
 * its own changed event only when the new value differs from the stored one, so assigning the same
 * value raises nothing. The four-argument constructor writes the fields directly and raises no
 * events. ToString gives a compact form such as B:10,C:0,H:-5,S:20.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using Quasaren.Common.CtrlsProperty;

namespace Quasaren.Common.Base
{
    [Serializable]
    [TypeConverter(typeof(ColorAdjustConverter))]
    [Description("Expand to see the color adjust options.")]
    [Editor(typeof(ColorAdjustUIEditor), typeof(UITypeEditor))]
    public class ColorAdjust
    {
        /// <summary>
        /// Plain ints with no range checks, so any value, negatives included, is stored as given.
        /// </summary>
        protected int brightness;
        protected int contrast;
        protected int hue;
        protected int saturation;

        [Editor(typeof(AdjustUIEditor), typeof(UITypeEditor))]
        public int Brightness
        {
            get { return brightness; }
            set
            {
                if (brightness != value)
                {
                    this.brightness = value;
                    // The event is raised with null as its args, so handlers receive null rather
                    // than EventArgs.Empty.
                    OnBrigthtnessChanged(null);
                }
            }
        }
        [Editor(typeof(AdjustUIEditor), typeof(UITypeEditor))]
        public int Contrast
        {
            get { return contrast; }
            set
            {
                if (contrast != value)
                {
                    this.contrast = value;
                    OnContrastChanged(null);
                }
            }
        }
        [Editor(typeof(AdjustUIEditor), typeof(UITypeEditor))]
        public int Hue
        {
            get { return hue; }
            set
            {
                if (hue != value)
                {
                    this.hue = value;
                    OnHueChanged(null);
                }
            }
        }
        [Editor(typeof(AdjustUIEditor), typeof(UITypeEditor))]
        public int Saturation
        {
            get { return saturation; }
            set
            {
                if (saturation != value)
                {
                    this.saturation = value;
                    OnSaturationChanged(null);
                }
            }
        }

        public ColorAdjust()
        {
        }

        public ColorAdjust(int brightness, int contrast, int hue, int saturation)
        {
            this.brightness = brightness;
            this.contrast = contrast;
            this.hue = hue;
            this.saturation = saturation;
        }
        /// <summary>
        /// With no subscribers the delegate is null and nothing happens; each On method can be
        /// overridden to react before or instead of the event.
        /// </summary>
        protected virtual void OnBrigthtnessChanged(EventArgs e)
        {
            if (BrigthtnessChanged != null)
                BrigthtnessChanged(this, e);
        }
        protected virtual void OnContrastChanged(EventArgs e)
        {
            if (ContrastChanged != null)
                ContrastChanged(this, e);
        }
        protected virtual void OnHueChanged(EventArgs e)
        {
            if (HueChanged != null)
                HueChanged(this, e);
        }
        protected virtual void OnSaturationChanged(EventArgs e)
        {
            if (SaturationChanged != null)
                SaturationChanged(this, e);
        }
      

        public event EventHandler BrigthtnessChanged;
        public event EventHandler ContrastChanged;
        public event EventHandler HueChanged;
        public event EventHandler SaturationChanged;
    
        
        
        /// <summary>
        /// This compact form also parses back through ColorAdjustConverter.ConvertFrom, which reads
        /// the text between each colon and the following comma.
        /// </summary>
        public override string ToString()
        {
            return "B:" + brightness.ToString() + ",C:" + contrast.ToString() + ",H:" + hue.ToString() + ",S:" + saturation.ToString();
        }
    }
}
