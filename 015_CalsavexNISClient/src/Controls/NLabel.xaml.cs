using System.Windows.Controls;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A titled read-only text.
    /// </summary>
    public partial class NLabel : UserControl
    {
        public NLabel()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return textBlock_Title.Content as string; }
            set { textBlock_Title.Content = value; }
        }

        public string Text
        {
            get { return textBlock_Value.Text; }
            set { textBlock_Value.Text = value; }
        }
    }
}
