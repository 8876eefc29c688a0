/*
 * Wraps an inner nTextBox and exposes its watermark, text, font size, maximum length and
 * TextChanged event as members of this control, mostly by passing straight through to it.
 * Watermark and Value are dependency properties whose CLR setters also copy the value onto the
 * inner box. Value's setter then raises ValueChanged. Clicking the image clears the inner box's
 * text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl.Resources.controls;
using Brushes = System.Windows.Media.Brushes;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.NLogControl
{
    /// <summary>
    /// Interaction logic for NSearchingTextBoxControl.xaml
    /// </summary>
    public partial class NSearchingTextBoxControl : UserControl
    {
        public NSearchingTextBoxControl()
        {
            InitializeComponent();
        }

        public delegate void ValueChangedEventHandler(object sender, EventArgs e);
        public event ValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Defaults to an empty string, and bindings on it are two-way unless a binding states
        /// another mode.
        /// </summary>
        public static DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(string), typeof(NSearchingTextBoxControl),
           new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            // WPF bindings and styles call SetValue directly, so only assignments through this
            // setter copy the watermark onto nTextBox.
            set
            {
                SetValue(WatermarkProperty, value);
                nTextBox.Watermark = value;
            }
        }

        public static DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(NSearchingTextBoxControl), 
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
                nTextBox.Text = value;
                // ValueChanged is raised on every assignment through this setter, even when the
                // new text equals the old.
                ValueChanged?.Invoke(this, new EventArgs());
            }
        }

        public double FontSizeText
        {
            get => nTextBox.FontSizeText;
            set => nTextBox.FontSizeText = value;
        }

        /// <summary>
        /// Handlers are attached to and detached from nTextBox's own TextChanged event, so this
        /// control keeps no handler list of its own.
        /// </summary>
        public event TextChangedEventHandler TextChanged
        {
            add
            {
                this.nTextBox.TextChanged += value;
            }
            remove
            {
                this.nTextBox.TextChanged -= value;
            }
        }

        public int MaxLength
        {
            get => nTextBox.MaxLength;
            set => nTextBox.MaxLength = value;
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (nTextBox != null)
            {
                // Clearing only the inner box's text leaves the Value property as it was and
                // raises no ValueChanged.
                nTextBox.Text = string.Empty;
            }
        }
    }
}
