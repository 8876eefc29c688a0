/*
 * Loads the tool window's XAML-defined content on construction, with no other behavior.
 */
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    public partial class AssaAbloyCategory : ToolWindowBase
    {
        public AssaAbloyCategory()
        {
            InitializeComponent();
        }
    }
}
