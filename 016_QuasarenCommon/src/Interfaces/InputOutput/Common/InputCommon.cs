/*
 * Boolean inputs for thermal actions, keyed either by an id or by an analytic index and an area
 * index, and for user logout, which carries a settable user string.
 */
namespace Quasaren.Common.Interfaces.InputOutput.Common
{
    public interface IInput_ThermalActionElement : IInput_CameraExtras, IInputBoolElement
    {
        int Id { get; }
    }

    public interface IInput_ThermalAreaActionElement : IInput_CameraExtras, IInputBoolElement
    {
        int ThermalAnalyticIndex { get; }
        int AreaIndex { get; }
    }

    public interface IInput_UserLoggedOut : IInput_SystemEvents, IInputBoolElement
    {
        string User { get; set; }
    }
}
