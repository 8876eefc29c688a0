/*
 * Code-behind for a configuration control whose constructor only builds its XAML-defined content.
 */
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client.CardFormats
{
    public partial class CardFormatView : CfgControl
    {
        public CardFormatView()
        {
            InitializeComponent();
        }
    }
}
