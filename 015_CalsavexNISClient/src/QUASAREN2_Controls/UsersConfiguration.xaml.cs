/*
 * Only loads its XAML-defined content through InitializeComponent; the class adds no fields,
 * handlers or logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client.QUASAREN2_Controls
{
    /// <summary>
    /// Interaction logic for UsersConfiguration.xaml
    /// </summary>
    public partial class UsersConfiguration
    {
        public UsersConfiguration()
        {
            InitializeComponent();
        }
    }
}
