/*
 * Button sets are stored as short, numbered 0 to 4 in declaration order.
 */
namespace Quasaren.Forms.NBase_GUI.Forms
{
    public enum NMessageBoxButtons : short
    {
        YesNoCancel, YesCancel, YesNo, NoCancel, OK
    }
}
