/*
 * What a controller drives: PTZ (0, the default), Window or Play.
 */
namespace Quasaren.Common.Controller.Enums
{
    public enum EnumControllerMode
    {
        PTZ,
        Window,
        Play,
    };
}
