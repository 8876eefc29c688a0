using Quasaren.Forms.NBase_GUI.Forms;

namespace Quasaren.Common.Static
{
    /// <summary>
    /// Shows a message to the operator, captioned with its kind.
    /// </summary>
    public static class Messager
    {
        public static void MsgShow(string text, MessageType type)
        {
            NMessageBox.ShowF(text, type.ToString());
        }
    }
}
