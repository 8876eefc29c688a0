/*
 * Turns a visual element into a clickable button by driving an AnButton WPF control. The element
 * keeps its own text, font, alignment and background-image choice, and pushes each change into the
 * control's text block and image whenever a control exists. MyButton is only WPFElement cast to
 * AnButton, so it stays null until a subclass such as the reaction button assigns WPFElement.
 * Until then the setters just store their values. AdjustText reapplies the whole font set in one
 * pass. LoadBitmapById finds or downloads a PNG and hands it to setbitmap, which shows it behind
 * the text, while hidebitmap returns to the plain button background.
 */
using System;
using Common.Server.Visualization.VisualElements.AlarmButton;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.IO;

using DorsaTor.Essential;
using Utilities.Communication;
using Translation;

using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.BaseClasses;

using CustomControls;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ButtonElement : VisualElement, IText
    {
        /// <summary>
        /// The decoded bitmap is not serialized. After loading it is rebuilt from imageIndexElement
        /// through LoadBitmapById.
        /// </summary>
        [NonSerialized]
        private BitmapImage image;
        protected AppObject appObject = null;

        /// <summary>
        /// The default caption is looked up in the translation dictionary under the "Button" key,
        /// so it follows the active language.
        /// </summary>
        private string text = dictionary.Instance["Button"];
        private Font myFont = new Font(new FontFamily("Arial"), 15, false, false, Colors.Black);
        private ImageIndexElement myImageIndexElement = new ImageIndexElement();
        /// <summary>
        /// Alignment is stored as an int and cast to HorizontalAlignment each time it is applied to
        /// the control. It starts as Center.
        /// </summary>
        private int _Alignment = (int)HorizontalAlignment.Center;

        public ButtonElement() { }

        public ButtonElement(bool generateId)
            : base(generateId)
        {

        }
        
        /// <summary>
        /// Both serializers skip this property. The `as` cast yields null whenever WPFElement is
        /// unset or is some other control type, which is why every setter below tests it.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public AnButton MyButton
        {
            get
            {
                return WPFElement as AnButton;
            }
        }

        protected override void SetDefaultScale()
        {
            // The default height is 50 units as a fraction of Visualization.DEFAULT_HEIGHT, and
            // the default width-to-height ratio is 3.2.
            originalScaleY = 50.0d / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 3.2;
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
                text = value;
                // The null check lets Text be assigned, for example during deserialization, before
                // any control exists. The stored text is pushed into the control later by
                // AdjustText.
                if (MyButton != null)
                {
                    MyButton.tb.Text = text;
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
                // The font is reapplied only when a control exists, because AdjustText
                // dereferences MyButton without checking it.
                if (MyButton != null)
                {
                    AdjustText();
                }
            }
        }

        /// <summary>
        /// Callers must ensure MyButton is not null. The method copies every font attribute, the
        /// caption and the content alignment from this element's state into the control's text
        /// block.
        /// </summary>
        public void AdjustText()
        {
            MyButton.HorizontalContentAlignment = (HorizontalAlignment)_Alignment;
            MyButton.tb.Text = text;
            MyButton.tb.FontFamily = MyFont.AsFontFamily;
            MyButton.tb.FontWeight = MyFont.Bold ? FontWeights.Bold : FontWeights.Normal;
            MyButton.tb.FontStyle = MyFont.Italic ? FontStyles.Italic : FontStyles.Normal;
            MyButton.tb.FontSize = MyFont.Size;

            MyButton.tb.Foreground = new SolidColorBrush(MyFont.FontColorMedia);

            // Existing decorations are cleared first so that turning strikeline or underline off
            // actually removes it. Both can be active together.
            MyButton.tb.TextDecorations.Clear();

            if (MyFont.strikeline)
                MyButton.tb.TextDecorations.Add(TextDecorations.Strikethrough);
            if (MyFont.underline)
                MyButton.tb.TextDecorations.Add(TextDecorations.Underline);
        }

        /// <summary>
        /// Negative ids load nothing. The image is looked up as BaseDirectory\Panels\{id}.png; for
        /// example, id 7 gives Panels\7.png. When the file is missing, the Panels folder is created
        /// if needed and the file is requested from the server. Only if that request reports
        /// success does the method call itself again to load the downloaded file. Otherwise the
        /// current image is left unchanged.
        /// </summary>
        protected void LoadBitmapById(long bitmapId)
        {            
            if (bitmapId >= 0)
            {
                string filepath = AppDomain.CurrentDomain.BaseDirectory + @"Panels\" + bitmapId.ToString() + ".png";
                if (File.Exists(filepath))
                {
                    // The decode size comes from the element's width, height and the client's
                    // render factor, so the cached bitmap matches the on-screen size.
                    var size = new DorsaTor.CachedBitmapImages.DecodeSize(Width, Height, (int)ClientSide.ClientSide.Instance.RenderFactor);
                    image = DorsaTor.CachedBitmapImages.CachedBitmapImages.FromFile(filepath, size);

                    if (MyButton != null)
                    {
                        setbitmap();
                        
                    }                    
                }
                else
                {
                    if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + @"Panels\"))
                    {
                        Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + @"Panels\");
                    }
                    if (Panel.TryToGetFileFromServer(@"Panels\" + bitmapId.ToString() + ".png"))
                        LoadBitmapById(bitmapId);
                }
            }
        }

        private void setbitmap()
        {
            if (MyButton != null)
            {
                // The button background is made fully transparent and its padding removed, so the
                // image fills the button with the text laid over it.
                MyButton.Background.Opacity = 0;
                MyButton.Padding = new Thickness(0, 0, 0, 0);
                MyButton.im.Source = image;
                MyButton.im.Visibility = System.Windows.Visibility.Visible;
                MyButton.tb.HorizontalAlignment = (HorizontalAlignment)_Alignment;
                MyButton.tb.VerticalAlignment = VerticalAlignment.Center;
                MyButton.HorizontalContentAlignment = (HorizontalAlignment)_Alignment;
            }
        }


        /// <summary>
        /// This method has no null check of its own. It is reached only from the imageIndexElement
        /// setter after MyButton has been checked.
        /// </summary>
        private void hidebitmap()
        {
            MyButton.Background.Opacity = 1;
            MyButton.im.Visibility = System.Windows.Visibility.Collapsed;
        }

        [CheckPropertyChange]
        public AppObject _AppObject
        {
            get
            {
                return appObject;
            }
            set
            {
                appObject = value;
            }
        }

        /// <summary>
        /// A non-default index loads the bitmap whose id is the index number. A default index hides
        /// any image and restores the opaque background.
        /// </summary>
        [UserPropertyRestart("Background")]
        public ImageIndexElement imageIndexElement
        {
            get
            {
                return myImageIndexElement;
            }
            set
            {
                myImageIndexElement = value;
                if (MyButton != null)
                {
                    if (!myImageIndexElement.defaultValue)
                    {
                        long bitmapId = myImageIndexElement.number;
                        LoadBitmapById(bitmapId);
                    }
                    else
                    {
                        hidebitmap();
                    }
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
                // The value is kept even without a control, so that AdjustText and setbitmap can
                // apply it later.
                _Alignment = value;

                if (MyButton != null)
                {
                    MyButton.HorizontalContentAlignment = (HorizontalAlignment)value;

                    MyButton.tb.HorizontalAlignment = (HorizontalAlignment)value;                    
                }
            }
        }

        /// <summary>
        /// The font size is multiplied in place, so successive rescales compound. For example, size
        /// 15 with scale 2 becomes 30, and another scale of 2 gives 60. MyButton is dereferenced
        /// without a null check.
        /// </summary>
        protected override void Rescale(double scale)
        {
            myFont.Size *= (float)scale;
            MyButton.tb.FontSize = MyFont.Size;
        }

        public override string ToString()
        {
            // Produces the translated type name followed by the caption in parentheses.
            return string.Format("{0} ({1})", TranslatedTypeName, Text);
        }
    }
}
