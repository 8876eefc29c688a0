/*
 * Composes a titled text field: a title label beside an inner TextBox, with dependency properties
 * for colours and the Value text, and plain properties and an event that pass straight through to
 * the inner controls. Value keeps the dependency property and the inner TextBox in step when
 * assigned through its setter, then raises ValueChanged. Validation runs through IDataErrorInfo,
 * handing Value to a BasicValidationLogic instance that callers may replace.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calsavex.NIS.Client.CustomValidation;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// Interaction logic for NTextBox.xaml
    /// </summary>
    public partial class NTextBox : UserControl, IDataErrorInfo
    {
        private bool isColumnLabelAutoWidth;

        /// <summary>
        /// The brush defaults apply until a caller or style sets them: black text, title and border
        /// on a white background.
        /// </summary>
        public static readonly DependencyProperty ForegroundTextBoxProperty =
            DependencyProperty.Register("ForegroundTextBox", typeof(Brush), typeof(NTextBox),
            new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BackgroundTextBoxProperty =
            DependencyProperty.Register("BackgroundTextBox", typeof(Brush), typeof(NTextBox),
            new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty ForegroundTitleProperty =
            DependencyProperty.Register("ForegroundTitle", typeof(Brush), typeof(NTextBox),
            new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty BorderBrushTextBoxProperty =
            DependencyProperty.Register("BorderBrushTextBox", typeof(Brush), typeof(NTextBox),
            new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// BindsTwoWayByDefault lets a binding on Value push edits back to its source without
        /// stating Mode=TwoWay; the default is an empty string, not null.
        /// </summary>
        public static DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(NTextBox),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public BasicValidationLogic validation = new BasicValidationLogic();

        public NTextBox()
        {
            this.InitializeComponent();
        }

        public delegate void ValueChangedEventHandler(object sender, EventArgs e);
        public event ValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Title is stored in the label's Content rather than a dependency property, so it can be
        /// set in code or XAML but cannot be the target of a binding.
        /// </summary>
        public string Title
        {
            get { return (string)this.textBlock_Title.Content; }
            set { this.textBlock_Title.Content = value; }
        }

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

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            // WPF bindings and direct SetValue calls write the dependency property without running
            // this setter, so the inner TextBox text and ValueChanged follow only assignments made
            // through this property in code.
            set
            {
                SetValue(ValueProperty, value);
                this.textBox_Value.Text = value;
                if (this.ValueChanged != null)
                    this.ValueChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Handlers attach to the inner TextBox, so they receive that TextBox as sender, not this
        /// control.
        /// </summary>
        public event TextChangedEventHandler TextChanged
        {
            add { this.textBox_Value.TextChanged += value; }
            remove { this.textBox_Value.TextChanged -= value; }
        }

        public bool IsReadOnly
        {
            get { return this.textBox_Value.IsReadOnly; }
            set { this.textBox_Value.IsReadOnly = value; }
        }

        public int SelectionStart
        {
            get { return this.textBox_Value.SelectionStart; }
            set { this.textBox_Value.SelectionStart = value; }
        }

        public int SelectionLength
        {
            get { return this.textBox_Value.SelectionLength; }
            set { this.textBox_Value.SelectionLength = value; }
        }

        public void SetFocus()
        {
            this.textBox_Value.Focus();
        }

        public int MaxLength
        {
            get { return this.textBox_Value.MaxLength; }
            set { this.textBox_Value.MaxLength = value; }
        }

        public bool IsColumnLabelAutoWidth
        {
            get { return this.isColumnLabelAutoWidth; }
            set
            {
                this.isColumnLabelAutoWidth = value;
                GridLengthConverter gridLengthConverter = new GridLengthConverter();
                // Column 0 holds the label: Auto sizes it to the title, while 4* gives it a
                // weighted share of the width left over for star-sized columns.
                if (this.isColumnLabelAutoWidth)
                    this.gridColumns.ColumnDefinitions[0].Width = ((GridLength)gridLengthConverter.ConvertFromString("Auto"));
                else
                    this.gridColumns.ColumnDefinitions[0].Width = ((GridLength)gridLengthConverter.ConvertFromString("4*"));
            }
        }

        #region IDataErrorInfo Members
        public string Error
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// WPF asks this indexer for the property name being validated; only Value is checked, and
        /// any other name reports no error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "Value")
                {
                    return this.validation.Validate(Value);
                }
                return "";
            }
        }
        #endregion

    }
}
