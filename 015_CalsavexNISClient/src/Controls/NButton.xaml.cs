using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Calsavex.NIS.Client.Controls
{
    /// <summary>
    /// A titled button. Click is the inner button's, raised on this control.
    /// </summary>
    public partial class NButton : UserControl
    {
        public static readonly RoutedEvent ClickEvent = ButtonBase.ClickEvent.AddOwner(typeof(NButton));

        public NButton()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public string Title
        {
            get { return textBlock_Title.Content as string; }
            set { textBlock_Title.Content = value; }
        }

        public string BtnContent
        {
            get { return button.Content as string; }
            set { button.Content = value; }
        }
    }
}
