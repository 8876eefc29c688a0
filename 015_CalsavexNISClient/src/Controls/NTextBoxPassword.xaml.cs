/*
 * Provides a titled password field. Four brush dependency properties expose colours that can be
 * set from XAML or styles. Title, Value and MaxLength are plain properties that read and write the
 * inner controls directly, so they carry no change notification and cannot be binding targets.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Логика взаимодействия для NTextBoxPassword.xaml
    /// </summary>
    public partial class NTextBoxPassword : UserControl
    {
        #region DependencyProperties

        /// <summary>
        /// Defaults are black text, white background, black title and black border. They apply
        /// until a value is set on the control.
        /// </summary>
        public static readonly DependencyProperty ForegroundTextBoxProperty =
            DependencyProperty.Register("ForegroundTextBox", typeof(Brush), typeof(NTextBoxPassword), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BackgroundTextBoxProperty =
            DependencyProperty.Register("BackgroundTextBox", typeof(Brush), typeof(NTextBoxPassword), new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty ForegroundTitleProperty =
            DependencyProperty.Register("ForegroundTitle", typeof(Brush), typeof(NTextBoxPassword), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BorderBrushTextBoxProperty =
            DependencyProperty.Register("BorderBrushTextBox", typeof(Brush), typeof(NTextBoxPassword), new PropertyMetadata(Brushes.Black));


        #endregion
        #region Properties
        
        public Brush ForegroundTextBox
        {
            get { return (Brush)GetValue(ForegroundTextBoxProperty); }
            set { SetValue(ForegroundTextBoxProperty, value); }
        }

        public Brush BackgroundTextBox
        {
            get { return (Brush)GetValue(BackgroundTextBoxProperty); }
            set { SetValue(BackgroundTextBoxProperty, value); }
        }

        public Brush ForegroundTitle
        {
            get { return (Brush)GetValue(ForegroundTitleProperty); }
            set { SetValue(ForegroundTitleProperty, value); }
        }

        public Brush BorderBrushTextBox
        {
            get { return (Brush)GetValue(BorderBrushTextBoxProperty); }
            set { SetValue(BorderBrushTextBoxProperty, value); }
        }

        /// <summary>
        /// The direct cast throws if Content was given a non-string object elsewhere. It returns
        /// null while no title is set.
        /// </summary>
        public string Title
        {
            get{ return ( string)textBlock_Title.Content; }
            set{ textBlock_Title.Content = value; }
        }

        /// <summary>
        /// Reads and writes the Password of textBox_Value directly. No copy of the text is kept in
        /// this control.
        /// </summary>
        public string Value
        {
            get{ return textBox_Value.Password; }
            set{ textBox_Value.Password = value; }
        }
        #endregion

        public NTextBoxPassword()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets a parent window move keyboard focus into the password field itself rather than onto
        /// the user control.
        /// </summary>
        public void SetFocus()
        {
            textBox_Value.Focus();
        }

        public int MaxLength
        {
            get { return textBox_Value.MaxLength; }
            set { textBox_Value.MaxLength = value; }
        }
    }
}
