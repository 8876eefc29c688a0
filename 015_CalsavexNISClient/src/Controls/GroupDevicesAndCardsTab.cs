/*
 * A tab control whose only logic is two bool dependency properties, IsUser and IsAdmin, that its
 * markup can bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    ///     Interaction logic for GroupDevicesAndCardsTab.xaml
    /// </summary>
    public partial class GroupDevicesAndCardsTab : UserControl
    {
        /// <summary>
        /// Both properties are registered with a default of false, so the tab starts as neither
        /// user nor admin until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty IsUserProperty = DependencyProperty.Register("IsUser", typeof(bool),
            typeof(GroupDevicesAndCardsTab), new PropertyMetadata(false));

        public static readonly DependencyProperty IsAdminProperty = DependencyProperty.Register("IsAdmin", typeof(bool),
            typeof(GroupDevicesAndCardsTab), new PropertyMetadata(false));

        public GroupDevicesAndCardsTab()
        {
            InitializeComponent();
        }

        public bool IsUser
        {
            get => (bool) GetValue(IsUserProperty);
            set => SetValue(IsUserProperty, value);
        }

        public bool IsAdmin
        {
            get => (bool) GetValue(IsAdminProperty);
            set => SetValue(IsAdminProperty, value);
        }
    }
}
