/*
 * A WPF user control that shows connected users in a sortable list view with localized column
 * headers. Dependency properties for list size and row font can be set or bound from XAML; without
 * a value they default to 1100 high, 1600 wide and bold 26-size black Calibri. Init stores the
 * user collection in Users. Clicks on column headers are passed to the list view's own sorting
 * method. GetListViewItemHeight measures the first realized row and falls back to a fixed height
 * when no row can be measured.
 */
using Calsavex.NIS.Common.Essential.Visualization.VisualElements.Users;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Логика взаимодействия для UsersList.xaml
    /// </summary>
    public partial class UsersList : UserControl
    {
        /// <summary>
        /// Each property is registered with UsersList as owner, and its metadata holds the default
        /// used until a value is set locally, by a style or by a binding.
        /// </summary>
        public static readonly DependencyProperty UserListHeightProperty = DependencyProperty.Register("UserListHeight", typeof(Double), typeof(UsersList), new FrameworkPropertyMetadata(1100.0));       
        public static readonly DependencyProperty UserListWidthProperty = DependencyProperty.Register("UserListWidth", typeof(Double), typeof(UsersList), new FrameworkPropertyMetadata(1600.0));

        public static readonly DependencyProperty RowItemFontSizeProperty = DependencyProperty.Register("RowItemFontSize", typeof(Double), typeof(UsersList), new FrameworkPropertyMetadata(26.0d));
        public static readonly DependencyProperty RowItemFontStyleProperty = DependencyProperty.Register("RowItemFontStyle", typeof(FontStyle), typeof(UsersList), new FrameworkPropertyMetadata(FontStyles.Normal));
        public static readonly DependencyProperty RowItemFontWeightProperty = DependencyProperty.Register("RowItemFontWeight", typeof(FontWeight), typeof(UsersList), new FrameworkPropertyMetadata(FontWeights.Bold));
        public static readonly DependencyProperty RowItemFontFamilyProperty = DependencyProperty.Register("RowItemFontFamily", typeof(FontFamily), typeof(UsersList), new FrameworkPropertyMetadata(new FontFamily(@"Calibri")));
        public static readonly DependencyProperty RowItemFontForegroundProperty = DependencyProperty.Register("RowItemFontForeground", typeof(SolidColorBrush), typeof(UsersList), new FrameworkPropertyMetadata(Brushes.Black));

        private bool _isVisibleActionsColumns;

        public double UserListHeight
        {
            get { return (double)GetValue(UserListHeightProperty); }
            set { this.SetValue(UserListHeightProperty, value); }
        }

        public Double RowItemFontSize
        {
            get { return (double)GetValue(RowItemFontSizeProperty); }
            set { this.SetValue(RowItemFontSizeProperty, value); }
        }

        public FontStyle RowItemFontStyle
        {
            get { return (FontStyle)GetValue(RowItemFontStyleProperty); }
            set { this.SetValue(RowItemFontStyleProperty, value); }
        }

        public FontWeight RowItemFontWeight
        {
            get { return (FontWeight)GetValue(RowItemFontWeightProperty); }
            set { this.SetValue(RowItemFontWeightProperty, value); }
        }

        public FontFamily RowItemFontFamily
        {
            get { return (FontFamily)GetValue(RowItemFontFamilyProperty); }
            set { this.SetValue(RowItemFontFamilyProperty, value); }
        }

        public SolidColorBrush RowItemFontForeground
        {
            get { return (SolidColorBrush)GetValue(RowItemFontForegroundProperty); }
            set { this.SetValue(RowItemFontForegroundProperty, value); }
        }

        public double UserListWidth
        {
            get { return (double)GetValue(UserListWidthProperty); }
            set { this.SetValue(UserListWidthProperty, value); }
        }
        public void Init(ObservableCollection<ConnectedUserRowAdapter> users)
        {
            // Only the reference is kept, so later additions or removals in the caller's
            // collection are seen through Users; the private setter leaves Init as the only way to
            // change it.
            this.Users = users;
        }
        public ObservableCollection<ConnectedUserRowAdapter> Users { get; private set; }

        /// <summary>
        /// The height of the first row stands for every row; Items follows the view's sorting and
        /// filtering, so the first item shown is the one measured.
        /// </summary>
        public double GetListViewItemHeight()
        {
            double ItemHeight = 87.5;

            // ContainerFromItem returns null until containers are generated, and also for a row
            // that virtualization has not realized; both keep the fallback height.
            if (NUserList.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated && NUserList.Items.Count > 0)
            {
                ListBoxItem firstContainer = (ListBoxItem)NUserList.ItemContainerGenerator.ContainerFromItem(NUserList.Items[0]);
                if (firstContainer != null)
                    ItemHeight = (VisualTreeHelper.GetChild(firstContainer, 0) as Border).ActualHeight;
            }

            return ItemHeight;

        }
        public UsersList()
            : base()
        {
            // SetText must come after this call, because the header elements it writes to are
            // created from the XAML here.
            this.InitializeComponent();

            this.SetText();
        }

        /// <summary>
        /// Связывает заголовки столбцов с локализованными переменными
        /// </summary>
        private void SetText()
        {
            // Each header text is looked up by its English key in the translation dictionary and
            // shown upper-cased.
            LoginDateGridVColumnHeader.Content = (Translation.dictionary.Instance["Date and time"]).ToUpper();
            IPGridVColumnHeader.Content = (Translation.dictionary.Instance["IP address"]).ToUpper();
            NameGridVColumnHeader.Content = (Translation.dictionary.Instance["Name"]).ToUpper();
            VersionColumn.Content = (Translation.dictionary.Instance["Version number"]).ToUpper();
        }

        /// <summary>
        /// The sender is the list view that raised the event, and OriginalSource is the header that
        /// was clicked; the list view sorts by that header.
        /// </summary>
        private void NLogList_Click(object sender, RoutedEventArgs e)
        {
            (sender as SortableUserListView).GridViewColumnHeaderClicked(e.OriginalSource as GridViewColumnHeader);
        }

    }
}
