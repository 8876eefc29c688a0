/*
 * Draws a labelled line marker whose geometry comes from dependency properties. Changes to
 * LineHeight recompute Line2Y2 and, for a downward marker (LineUpDown of -1), move the label and
 * the horizontal line0 to the bottom. All positions are offset by the fixed center of 5.
 */
using Calsavex.NIS.Client.Controls;
using System.Windows;

namespace Calsavex.NIS.Client.CardFormats
{
    /// <summary>
    /// Логика взаимодействия для Description.xaml
    /// </summary>
    public partial class Description : CfgControl
    {
        /// <summary>
        /// Fixed offset added to the width and height before they are applied to the lines.
        /// </summary>
        private int center = 5;

        

        public Description()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Direction flag read by OnChangeLineHeight; only -1 changes the layout, and the default
        /// is 1.
        /// </summary>
        public static readonly DependencyProperty LineUpDownProperty =
            DependencyProperty.Register("LineUpDown", typeof(int), typeof(Description),
                new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public int LineUpDown
        {
            get { return (int)this.GetValue(LineUpDownProperty); }
            set { this.SetValue(LineUpDownProperty, value); }
        }
        
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(int), typeof(Description),
                new FrameworkPropertyMetadata(15, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public int LineWidth
        {
            get { return (int)this.GetValue(LineWidthProperty); }
            // line0.X2 moves only when this CLR setter runs; values set through bindings or
            // SetValue go straight to the property store and skip it. With a width of 15, X2
            // becomes 20.
            set
            {
                this.SetValue(LineWidthProperty, value);
                line0.X2 = (double)(center + value);
            }
        }
        
        /// <summary>
        /// Unlike its neighbours, this property has a change callback, so every change, including
        /// one from a binding, reaches OnChangeLineHeight.
        /// </summary>
        public static readonly DependencyProperty LineHeightProperty =
            DependencyProperty.Register("LineHeight", typeof(int), typeof(Description), 
                new FrameworkPropertyMetadata(20, OnChangeLineHeight));

        public int LineHeight
        {
            get { return (int)GetValue(LineHeightProperty); }
            set
            {
                this.SetValue(LineHeightProperty, value);
            }
        }


        /// <summary>
        /// Example: a LineHeight of 20 gives Line2Y2 25. With LineUpDown -1, LabelTop becomes 15
        /// and line0 is moved to y 25, so the label sits at the bottom end.
        /// </summary>
        private static void OnChangeLineHeight(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var desc = d as Description;
            desc.Line2Y2 = desc.center + desc.LineHeight;
            if (desc.LineUpDown == -1)
            {
                desc.LabelTop = desc.LineHeight - 5;
                desc.line0.Y1 = (double)desc.Line2Y2;
                desc.line0.Y2 = (double)desc.Line2Y2;
            }
        }

        /// <summary>
        /// Kept as a bindable property so the XAML can read the computed end point; its default of
        /// 15 applies until LineHeight first changes.
        /// </summary>
        public static readonly DependencyProperty Line2Y2Property =
            DependencyProperty.Register("Line2Y2", typeof(int), typeof(Description),
                new FrameworkPropertyMetadata(15, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public int Line2Y2
        {
            get { return (int)this.GetValue(Line2Y2Property); }
            set { this.SetValue(Line2Y2Property, value); }
        }
        
        public static readonly DependencyProperty LabelDescriptionProperty =
            DependencyProperty.Register("LabelDescription", typeof(string), typeof(Description),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        
        public string LabelDescription
        {
            get { return (string)this.GetValue(LabelDescriptionProperty); }
            set { this.SetValue(LabelDescriptionProperty, value); }
        }
        
        /// <summary>
        /// The default of -5 places the label slightly above the origin.
        /// </summary>
        public static readonly DependencyProperty LabelTopProperty =
            DependencyProperty.Register("LabelTop", typeof(int), typeof(Description),
                new FrameworkPropertyMetadata(-5, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public int LabelTop
        {
            get { return (int)this.GetValue(LabelTopProperty); }
            set { this.SetValue(LabelTopProperty, value); }
        }
    }
}
