/*
 * Button functions numbered implicitly from NoOperation 0: num0 to num9 are 1 to 10, so digit d is
 * d + 1. Many names join several actions with underscores.
 */
namespace Quasaren.Common.Controller.Enums
{
    public enum ControllerButtonFunction
    {
        NoOperation, num0, num1, num2, num3, num4, num5, num6, num7, num8, num9, Cam, Mouse, Ptz_Skip, Layout,
        OSD, DigitalZoom, Play_Live, Division, DivisionPrev, DivisionNext, FocusNear_Plus, FocusNear_Minus,
        IrisOpen_NexDay, IrisClose_PrevDay, Preset_PlayerNavigarorPrev, Pattern_PlayerNavigatorNext,
        Tour_FramePrev, Autoscan_FrameNext, PANIC_LeftMouse, Autofocus_PlayReverse_RightMouse,
        Autoiris_Pause, Home_PlayForward
    };
}
