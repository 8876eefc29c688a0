/*
 * A titled wrapper around an inner ComboBox (cmbEnum) and a label (txtTitle). ItemsSource and
 * SelectedValue are two-way dependency properties, and four brush properties carry colours for the
 * title and the combo. The plain properties further down forward straight to the inner controls.
 * The static GetSelectedEnumVal helpers turn the combo's selected text back into an enum member by
 * comparing it with translated member names.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Calsavex.NIS.Client.Controls
{
    public partial class EnumComboBox : UserControl
    {
        /// <summary>
        /// Registered to bind two-way by default, so a binding that gives no Mode also writes
        /// selections back to its source.
        /// </summary>
        public static DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(EnumComboBox),
            new FrameworkPropertyMetadata((IEnumerable)null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static DependencyProperty SelectedValueProperty = DependencyProperty.Register(
            "SelectedValue", typeof(object), typeof(EnumComboBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object SelectedValue
        {
            get => GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        
        /// <summary>
        /// All four brush properties default to Black, foreground and background alike, until a
        /// caller sets them.
        /// </summary>
        public static readonly DependencyProperty ForegroundTitleProperty = DependencyProperty.Register(
            "ForegroundTitle", typeof(Brush), typeof(EnumComboBox), new PropertyMetadata(Brushes.Black));
        public Brush ForegroundTitle
        {
            get { return (Brush)GetValue(ForegroundTitleProperty); }
            set { SetValue(ForegroundTitleProperty, value); }
        }
        public static readonly DependencyProperty BackgroundTitleProperty = DependencyProperty.Register(
            "BackgroundTitle", typeof(Brush), typeof(EnumComboBox), new PropertyMetadata(Brushes.Black));
        public Brush BackgroundTitle
        {
            get { return (Brush)GetValue(BackgroundTitleProperty); }
            set { SetValue(BackgroundTitleProperty, value); }
        }
        public static readonly DependencyProperty ForegroundComboProperty = DependencyProperty.Register(
            "ForegroundCombo", typeof(Brush), typeof(EnumComboBox), new PropertyMetadata(Brushes.Black));
        public Brush ForegroundCombo
        {
            get { return (Brush)GetValue(ForegroundComboProperty); }
            set { SetValue(ForegroundComboProperty, value); }
        }
        public static readonly DependencyProperty BackgroundComboProperty = DependencyProperty.Register(
            "BackgroundCombo", typeof(Brush), typeof(EnumComboBox), new PropertyMetadata(Brushes.Black));
        public Brush BackgroundCombo
        {
            get { return (Brush)GetValue(BackgroundComboProperty); }
            set { SetValue(BackgroundComboProperty, value); }
        }

        

      
        public EnumComboBox()
        {
            InitializeComponent();
            
        }


        /// <summary>
        /// These forwarding properties are plain CLR properties rather than dependency properties,
        /// so they can be set directly but cannot be binding targets.
        /// </summary>
        public string DisplayMemberPath
        {
            get
            {
                return this.cmbEnum.DisplayMemberPath;
            }
            set
            {
                this.cmbEnum.DisplayMemberPath = value;
            }
        }

        public string SelectedValuePath
        {
            get
            {
                return this.cmbEnum.SelectedValuePath;
            }
            set
            {
                this.cmbEnum.SelectedValuePath = value;
            }
        }
        /// <summary>
        /// Returns null when the label's content is anything other than a string.
        /// </summary>
        public string Title
        {
            get
            {
                return this.txtTitle.Content as string;
            }
            set
            {
                this.txtTitle.Content = value;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return this.cmbEnum.SelectedIndex;
            }
            set
            {
                this.cmbEnum.SelectedIndex = value;
            }
        }

        public object SelectedItem
        {
            get
            {
                return this.cmbEnum.SelectedItem;
            }
            set
            {
                this.cmbEnum.SelectedItem = value;
            }
        }

        public string Text
        {
            get
            {
                return this.cmbEnum.Text;
            }
            set
            {
                this.cmbEnum.Text = value;
            }
        }

        /// <summary>
        /// Walks every member of T, looks up each member name in the translation dictionary and
        /// returns the first member whose translated text equals the selected value's string. For
        /// example, if Blue translates to Blau and the selection is Blau, it returns Blue. With no
        /// selection or no match it returns default(T), and a T that is not an enum makes
        /// Enum.GetValues throw.
        /// </summary>
        public static T GetSelectedEnumVal<T>(System.Windows.Controls.ComboBox cb)
        {
            foreach (var item in Enum.GetValues(typeof(T)))
            {
                if (cb.SelectedValue != null && Translation.dictionary.Instance[item.ToString()] == cb.SelectedValue.ToString())
                {
                    return (T)item;
                }
            }
            return default;
        }
        /// <summary>
        /// Reads the inner combo's own SelectedValue, not the wrapper's SelectedValue dependency
        /// property.
        /// </summary>
        public static T GetSelectedEnumVal<T>(EnumComboBox cb)
        {
            return GetSelectedEnumVal<T>(cb.cmbEnum);
        }
    }
}
