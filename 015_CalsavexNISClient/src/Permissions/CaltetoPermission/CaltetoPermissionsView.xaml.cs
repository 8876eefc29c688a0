/*
 * Code-behind for a permissions data grid that passes each selection change to a
 * CaltetoPermissionsViewModel taken from DataContext. The two column visibilities wrap named
 * columns directly, while edit-button visibility is a dependency property so XAML can bind or
 * style it.
 */
using System.Windows;
using System.Windows.Controls;
using Translation;

namespace Calsavex.NIS.Client.Permissions.CaltetoPermission
{
    public partial class CaltetoPermissionsView : UserControl
    {
        /// <summary>
        /// Registered with Visible as its default, so it reads Visible until a value is set.
        /// </summary>
        public static readonly DependencyProperty IsEditButtonVisibleProperty = DependencyProperty.Register("IsEditButtonVisible", typeof(Visibility), typeof(CaltetoPermissionsView), new FrameworkPropertyMetadata(Visibility.Visible));

        public CaltetoPermissionsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Not dependency properties: they write straight to the column objects, so they cannot be
        /// bound and work only after InitializeComponent has created the columns.
        /// </summary>
        public Visibility IsTimeZoneColumnVisible
        {
            get => timeZoneColumn.Visibility;
            set => timeZoneColumn.Visibility = value;
        }
        public Visibility IsPeriodColumnVisible
        {
            get => periodColumn.Visibility;
            set => periodColumn.Visibility = value;
        }

        public Visibility IsEditButtonVisible
        {
            get => (Visibility)GetValue(IsEditButtonVisibleProperty);
            set => SetValue(IsEditButtonVisibleProperty, value);
        }

        /// <summary>
        /// Passes the grid's whole SelectedItems collection rather than the added or removed items
        /// in e, so the view model gets the full current selection each time.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A DataContext that is neither null nor a CaltetoPermissionsViewModel makes the cast
            // below throw.
            if (DataContext is null)
                return;

            ((CaltetoPermissionsViewModel)DataContext).SelectDoorPermissions(((DataGrid)sender).SelectedItems);
        }
    }
}
