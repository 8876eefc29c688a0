using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls.Menu
{
    /// <summary>
    /// Context menu drawn by NToolStripRenderer.
    /// </summary>
    public class NContextMenu : ContextMenuStrip
    {
        public NContextMenu()
        {
            Renderer = new NToolStripRenderer();
        }
    }
}
