using System.Windows.Forms;

namespace Quasaren.Forms.NBase_GUI.Controls.Menu
{
    /// <summary>
    /// Menu bar drawn by NToolStripRenderer, which leaves its border as the base draws it.
    /// </summary>
    public class NMenuStrip : MenuStrip
    {
        public NMenuStrip()
        {
            Renderer = new NToolStripRenderer();
        }
    }
}
