/*
 * Output commands, where the lower-case names alias Activate, Deactivate and Toggle.
 */
namespace NorroTor.Enums
{
    public enum StateInputOutput
    {
        Deactivate = 0,
        Activate = 1,
        Toggle = 2,

        on = Activate,
        off = Deactivate,
        switchto = Toggle
    }
}
