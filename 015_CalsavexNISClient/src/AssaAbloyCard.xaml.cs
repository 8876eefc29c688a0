/*
 * Code-behind for a tool window whose constructor only loads the layout defined in its XAML and
 * adds no behaviour of its own.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;


namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for AssaAbloyCard.xaml
    /// </summary>
    public partial class AssaAbloyCard : ToolWindowBase
    {
        public AssaAbloyCard()
        {
            InitializeComponent();
        }
    }
}
