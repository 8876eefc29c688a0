/*
 * Draws a text label. The text, the font and an integer alignment are kept in fields and copied
 * onto a WPF Label. Init creates the Label. The setters update it only once it exists. AdjustText
 * rebuilds the content as a TextBlock so strikethrough and underline can apply.
 */
using System;
using System.Windows.Controls;
using Calsavex.NIS.Common.BaseClasses;
using Calsavex.NIS.Common.ClientSide;
using System.Windows.Media;
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Documents;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LabelElement : VisualElement, IText
    {
        /// <summary>
        /// The default text comes from the translation dictionary.
        /// </summary>
        protected string text = Translation.dictionary.Instance["Label"];
        private Font myFont = new Font(new FontFamily("Arial"), 15, false, false, Colors.Black);
        /// <summary>
        /// Stored as an int and cast to HorizontalAlignment whenever it is applied.
        /// </summary>
        private int _Alignment;
        public LabelElement()
        {

        }

        [XmlIgnore]
        public Label MyLabel
        {
            get
            {
                return WPFElement as Label;
            }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            // Each Init creates a new Label. Hit testing is off, so mouse input passes through the
            // text.
            WPFElement = new Label();


            MyLabel.IsHitTestVisible = false;
            MyLabel.FontFamily = new FontFamily("Arial");
            // Applies the stored alignment, because the setter may have run before any Label
            // existed.
            MyLabel.HorizontalContentAlignment = (HorizontalAlignment)_Alignment;
            base.Init(initParameters);
        }

        protected override void SetDefaultScale()
        {
            // The height is 30 units against DEFAULT_HEIGHT, and the width is 10/3 of the height.
            // A 30 high label is therefore 100 wide.
            originalScaleY = 30 / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 10.0 / 3;
        }

        [UserPropertyDescription("Text")]
        public virtual string Text
        {
            get
            {
                return text;
            }
            set
            {
                // The setter places the plain string as content. That replaces any TextBlock from
                // AdjustText along with its decorations.
                text = value;
                if (MyLabel != null)
                {
                    MyLabel.Content = text;
                }
            }
        }

        [UserPropertyAlignment("Alignment")]
        public int Alignment
        {
            get
            {
                return _Alignment;
            }
            set
            {
                _Alignment = value;
                if (MyLabel != null)
                {
                    MyLabel.HorizontalContentAlignment = (HorizontalAlignment)value;
                }
            }
        }

        [UserPropertyFont("Font")]
        public Font MyFont
        {
            get
            {
                return myFont;
            }
            set
            {
                myFont = value;

                if (MyLabel != null)
                {
                    AdjustText();
                }
            }
        }

        public virtual void AdjustText()
        {
            // A TextBlock is used because TextDecorations can be added to it. The font, weight,
            // style, size and colour are still set on the Label itself.
            TextBlock tb = new TextBlock();
            tb.Text = text;
            if (MyFont.strikeline)
                tb.TextDecorations.Add(TextDecorations.Strikethrough);
            if (MyFont.underline)
                tb.TextDecorations.Add(TextDecorations.Underline);

            MyLabel.Content = tb;

            MyLabel.FontFamily = MyFont.AsFontFamily;
            MyLabel.FontWeight = MyFont.Bold ? FontWeights.Bold : FontWeights.Normal;
            MyLabel.FontStyle = MyFont.Italic ? FontStyles.Italic : FontStyles.Normal;
            MyLabel.FontSize = MyFont.Size;
            MyLabel.Foreground = new System.Windows.Media.SolidColorBrush(MyFont.FontColorMedia);
        }

        protected override void Rescale(double scale)
        {
            // The stored size is multiplied in place, so scales accumulate. Scale 2 turns 15 into
            // 30, and a second call turns 30 into 60. MyLabel must already exist.
            MyFont.Size *= (float)scale;
            MyLabel.FontSize = MyFont.Size;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", TranslatedTypeName, Text);
        }
    }
}
