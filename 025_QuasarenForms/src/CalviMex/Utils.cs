using System.Windows;

namespace Quasaren.Forms.CalviMex
{
    /// <summary>
    /// Settings and helpers shared by the file dialogs. DisableCreate and DisableDeleting switch
    /// folder creation and deletion off in every folder tree, whatever the dialog allows.
    /// </summary>
    public static class Utils
    {
        public static bool DisableCreate { get; set; }

        public static bool DisableDeleting { get; set; }

        /// <summary>
        /// Places the window at the centre of the working area of the monitor under the mouse.
        /// </summary>
        public static void SetLocationAtMonitorCenter(Window window)
        {
            System.Drawing.Rectangle area = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position).WorkingArea;
            double width = double.IsNaN(window.Width) ? window.ActualWidth : window.Width;
            double height = double.IsNaN(window.Height) ? window.ActualHeight : window.Height;
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = area.Left + (area.Width - width) / 2;
            window.Top = area.Top + (area.Height - height) / 2;
        }
    }
}
