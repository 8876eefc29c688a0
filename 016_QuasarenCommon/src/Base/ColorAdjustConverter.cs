/*
 * Lets a property grid show a ColorAdjust as an expandable node with a one-line summary, and
 * accept typed text back. ConvertTo builds a labelled summary string. ConvertFrom splits text on
 * colons and commas into four integers in brightness, contrast, hue, saturation order. Any other
 * conversion falls through to ExpandableObjectConverter.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;

namespace Quasaren.Common.Base
{
    public class ColorAdjustConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Adds ColorAdjust itself as an accepted target type; every other target, string included,
        /// is decided by the base converter.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(ColorAdjust))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
            object value, Type destinationType)
        {
            if ((destinationType == typeof(string)) && (value is ColorAdjust))
            {
                ColorAdjust ca = (ColorAdjust)value;
                return "brightness: " + ca.Brightness.ToString() + ", contrast: " + ca.Contrast.ToString() + ", hue: " + ca.Hue.ToString() + ", saturation: " + ca.Saturation.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                try
                {
                    string s = (string)value;
                    // For "B:10,C:0,H:-5,S:20", i=1 and j=4 give "10". Each later pair searches
                    // from just after the previous comma, and saturation takes everything after
                    // the last colon, here "20". Leading spaces, as in ConvertTo's output, are
                    // accepted by int.Parse.
                    int i = s.IndexOf(':');
                    int j = s.IndexOf(',');

                    // Text with no colon or no comma skips parsing and reaches the base converter,
                    // which cannot convert a plain string and throws.
                    if (i != -1 && j != -1)
                    {
                        string sBrightness = s.Substring(i + 1, j - i - 1);
                        i = s.IndexOf(':', j + 1);
                        j = s.IndexOf(',', j + 1);
                        string sContrast = s.Substring(i + 1, j - i - 1);
                        i = s.IndexOf(':', j + 1);
                        j = s.IndexOf(',', j + 1);
                        string sHue = s.Substring(i + 1, j - i - 1);
                        i = s.IndexOf(':', j + 1);
                        string sSaturation = s.Substring(i + 1);

                        // The setters run on a fresh object that has no subscribers yet, so their
                        // changed events have no effect.
                        ColorAdjust ca = new ColorAdjust();
                        ca.Brightness = int.Parse(sBrightness);
                        ca.Contrast = int.Parse(sContrast);
                        ca.Hue = int.Parse(sHue);
                        ca.Saturation = int.Parse(sSaturation);
                        return ca;
                    }
                }
                catch
                {
                    // Any failure here, such as a missing later separator giving a -1 index to
                    // Substring or non-numeric text, is reported as ArgumentException quoting the
                    // input.
                    throw new ArgumentException("Can not convert '" + (string)value + "' to type ColorAdjust");
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
