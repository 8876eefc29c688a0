/*
 * WPF user control whose constructor loads the layout declared in its paired XAML markup.
 */
#region
using System.Windows.Controls;
#endregion

namespace Calsavex.NIS.Common;

public partial class NavigationPointControl : UserControl
{
    #region Construction

    public NavigationPointControl()
    {
        // Builds the child elements from the XAML, so they exist only after this call.
        InitializeComponent();
    }

    #endregion
}
