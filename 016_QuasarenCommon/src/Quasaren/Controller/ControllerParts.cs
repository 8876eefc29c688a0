namespace Quasaren.Controller.Interfaces
{
    /// <summary>
    /// A playback window the operator's controller can drive.
    /// </summary>
    public interface IControllerPlayer
    {
    }

    /// <summary>
    /// The navigator of a playback window (its time line).
    /// </summary>
    public interface IPlayerNavigator
    {
    }

    /// <summary>
    /// The player that drives a playback camera (see IVirtualCamera.Player).
    /// </summary>
    public interface IControllerPlayerNavigator
    {
        /// <summary>
        /// The player's position on the time line.
        /// </summary>
        System.DateTime CurrentTime { get; }
        Quasaren.Common.Enums.Devices.ECameraState State { get; }
    }
}

namespace Quasaren.Controller
{
    using Quasaren.Common.Controller.Enums;

    /// <summary>
    /// A button of the operator's controller and its state.
    /// </summary>
    public class Button
    {
        public ControllerButtonFunction Function { get; set; }
        public bool Pressed { get; set; }
    }

    /// <summary>
    /// Position of one axis of the operator's controller.
    /// </summary>
    public class AxisEventArgs : System.EventArgs
    {
        public ControllerAxisFunction Axis { get; private set; }
        public int Value { get; private set; }

        public AxisEventArgs(ControllerAxisFunction axis, int value)
        {
            Axis = axis;
            Value = value;
        }
    }
}
