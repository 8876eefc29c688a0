namespace Quasaren.Forms.NBase_GUI.Forms
{
    /// <summary>
    /// Each icon except None is a distinct single bit stored as short, and None is zero.
    /// </summary>
    public enum NMessageBoxIcons:short
    {
        None = 0, 
        Error = 0x04, 
        Question = 0x10, 
        Exclamation = 0x20, 
        Warning = 0x40, 
        Information = 0x80, 
        Asterisk = 0x100
    }
}
