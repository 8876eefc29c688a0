using System.Windows.Controls;

namespace Common.Server.Visualization.VisualElements.AlarmButton
{
    /// <summary>
    /// Button of the panel button elements (alarm, reaction, trigger buttons): an optional image
    /// (im) under a text (tb).
    /// </summary>
    public partial class AnButton : Button
    {
        public AnButton()
        {
            InitializeComponent();
        }
    }
}
