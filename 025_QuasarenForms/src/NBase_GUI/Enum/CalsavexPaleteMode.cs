/*
 * A two-value palette choice, where Light is the default value zero.
 */
namespace Quasaren.Forms.NBase_GUI.Enum
{
    public enum CalsavexPaleteMode { Light, Dark }
}
