/*
 * Holds a serializable font description (family, size, bold, italic, strikethrough, underline and
 * colour). The colour is stored only as an "#AARRGGBB" hex string in ColorValue. The WPF Color and
 * FontFamily views are computed from it on each access and kept out of XML. CompareTo treats two
 * fonts as equal only when every stored field matches.
 */
using System;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common.BaseClasses
{
    [Serializable]
    public class Font : IComparable
    {
        private string _ColorValue;

        public Font()
        { }

        public Font(FontFamily family, float size, bool bold, bool style, Color color)
            : this(family.ToString(), size, bold, style, color)
        { }
        /// <summary>
        /// The style flag sets Italic. The colour is written as alpha, red, green and blue in
        /// two-digit hex, so opaque red becomes "#FFFF0000".
        /// </summary>
        public Font(string family, float size, bool bold, bool style, Color color)
        {
            Family = family;
            Size = size;
            Bold = bold;
            Italic = style;
            FontColorMedia = color;
            ColorValue = string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }

        public Font(string family, float size, bool bold, bool style, Color color, bool strike, bool under)
        : this(family, size, bold, style, color)
        {
            strikeline = strike;
            underline = under;
        }
        /// <summary>
        /// When nothing has been set, this reads as opaque black, "#FF000000", without storing that
        /// value.
        /// </summary>
        public string ColorValue
        {
            get
            {
                if (_ColorValue != null)
                {
                    return _ColorValue;
                }

                Color black = Color.FromRgb(0, 0, 0);
                return $"#{black.A:X2}{black.R:X2}{black.G:X2}{black.B:X2}";
            }
            set { _ColorValue = value; }
        }
        public string Family { get; set; }

        [XmlIgnore]
        public FontFamily AsFontFamily => new FontFamily(Family);
        public float Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool strikeline { get; set; }
        public bool underline { get; set; }

        /// <summary>
        /// Parses ColorValue on each read, and an unparsable string is logged and read as opaque
        /// black. Setting it rewrites ColorValue in the same eight-digit form.
        /// </summary>
        [XmlIgnore]
        public Color FontColorMedia
        {
            get
            {
                try
                {
                    return (Color)ColorConverter.ConvertFromString(ColorValue);
                }
                catch (Exception ex)
                {
                    LogsTools.AddErrorToFileWithInnerExceptions("Colour convertor: ", ex);
                }
                return Color.FromRgb(0, 0, 0);
            }
            set
            {
                ColorValue = string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", value.A, value.R, value.G, value.B);
            }
        }

        /// <summary>
        /// Returns 0 when every stored field matches, with the colour string compared
        /// case-sensitively, and 1 in every other case, including a null or non-Font argument. It
        /// therefore expresses equality, not an ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is Font)
            {
                var font = obj as Font;
                if (Family == font.Family && Size == font.Size && Bold == font.Bold && Italic == font.Italic && ColorValue == font.ColorValue
                    && strikeline == font.strikeline  && underline == font.underline )
                {
                    return 0;
                }

                return 1;
            }

            return 1;
        }
    }
}
