/*
 * Base for visual elements that show one line of text in a TextControl, with a font and background
 * the user can set. Init creates the control and pushes the stored background, font and text into
 * it; before that, property setters only store values. Subclasses turn an object of type T into
 * currentText through SetCurrentText, and SetTexts then schedules the control update.
 */
using System; 
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Интерфейсы и базовый класс для изменения/отображения текстовой надписи в МДУ
    /// В том числе текста взятого из переменных, или взятого с табло
    /// </summary>
    [Serializable]
    public abstract class TextElementBase<T> : VisualElement
    {
        /// <summary>
        /// Null until Init assigns a TextControl to WPFElement, which is why every refresh method
        /// checks it.
        /// </summary>
        [XmlIgnore]
        public TextControl MyText
        {
            get { return WPFElement as TextControl; }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            // The control must exist before the three refresh steps, because they write to it;
            // base.Init runs afterwards.
            WPFElement = new TextControl();
            
            LoadBackground();
            RefreshFont();
            RefreshText();

            base.Init(initParameters);
        }

        private void LoadBackground()
        {
            if (MyText != null)
            {
                if (NoBackground == false)
                {
                    MyText.textBlock.Background = new SolidColorBrush(Colors.LightGray);
                }
                else
                {
                    // With no background the text frame gets a border thickness of 1. The light
                    // gray branch leaves the border as the control had it.
                    MyText.textBlock.Background = new SolidColorBrush(Colors.Transparent);
                    MyText.TextFrame.BorderThickness = new Thickness(1);
                }
            }
        }

        private void RefreshFont()
        {
            if (MyText != null)
            {
                MyText.textBlock.FontFamily = MyFont.AsFontFamily;
                MyText.textBlock.FontWeight = MyFont.Bold ? FontWeights.Bold : FontWeights.Normal;
                MyText.textBlock.FontStyle = MyFont.Italic ? FontStyles.Italic : FontStyles.Normal;
                MyText.textBlock.FontSize = MyFont.Size;
                MyText.textBlock.Foreground = new SolidColorBrush(MyFont.FontColorMedia);

                // Clearing first stops repeated refreshes from adding the same decorations twice.
                MyText.textBlock.TextDecorations.Clear();
                if (MyFont.strikeline)
                {
                    MyText.textBlock.TextDecorations.Add(TextDecorations.Strikethrough);
                }
                if (MyFont.underline)
                {
                    MyText.textBlock.TextDecorations.Add(TextDecorations.Underline);
                }
            }
        }

        private void RefreshText()
        {
            if (MyText != null)
            {
                MyText.textBlock.Text = currentText;
            }
        }

        internal void SetTexts(T textChangingObj)
        {
            SetCurrentText(textChangingObj);
            // SetCurrentText only changes currentText. The visible text changes when RefreshText
            // runs through Tools.DispatcherBeginInvoke at Normal priority, not inside this call.
            Tools.DispatcherBeginInvoke(new Action(RefreshText), DispatcherPriority.Normal);
        }

        protected string currentText = "";

        /// <summary>
        /// The default does nothing, so SetTexts leaves currentText unchanged unless a subclass
        /// overrides this.
        /// </summary>
        protected virtual void SetCurrentText(T textChangingObj)
        {
        }

        // Шрифт
        [UserPropertyFont("Font")]
        public Common.BaseClasses.Font MyFont
        {
            get
            {
                return myFont;
            }
            set
            {
                myFont = value;

                // Setting the font before Init only stores it; Init applies it later.
                if (MyText != null)
                {
                    RefreshFont();
                }
            }
        }

        /// <summary>
        /// Default font: Arial, 15, black, with both flags false.
        /// </summary>
        Common.BaseClasses.Font myFont = new Calsavex.NIS.Common.BaseClasses.Font(new System.Windows.Media.FontFamily("Arial"), 15, false, false, System.Windows.Media.Colors.Black);

        /// <summary>
        /// Определяет масштабирование символьной информации в зависимости на изменение размера знака
        /// </summary>
        /// <param name="scale"></param>
        protected override void Rescale(double scale)
        {
            // Multiplies the stored size, so scales compound: 15 scaled by 1.5 becomes 22.5, and a
            // second 1.5 gives 33.75.
            MyFont.Size *= (float)scale;

            if (MyText != null)
            {
                MyText.textBlock.FontSize = MyFont.Size;
            }
        }

        private bool isNoBackground;
        [UserPropertyBoolean("NoBackground")]
        public bool NoBackground
        {
            get { return isNoBackground; }
            set
            {
                isNoBackground = value;

                // val becomes the border thickness: 1 with a transparent background and 0 with
                // light gray.
                int val = 0;
                var bgBrush = new SolidColorBrush();
                if (value == true)
                {
                    bgBrush.Color = Colors.Transparent;
                    val = 1;
                }
                else
                {
                    bgBrush.Color = Colors.LightGray;
                    val = 0;
                }
                
                if (MyText != null)
                {
                    MyText.textBlock.Background = bgBrush;
                    MyText.TextFrame.BorderThickness = new Thickness(val);
                }
            }
        }

        protected override void SetDefaultScale()
        {
            // Vertical scale is 200 divided by Visualization.DEFAULT_HEIGHT, and width is set
            // equal to height.
            this.originalScaleY = 200.0 / Common.ClientSide.Visualization.DEFAULT_HEIGHT;
            this.relativeWidthToHeight = 1.0;
        }
    }
}
