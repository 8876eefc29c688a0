/*
 * Delegate for joystick events that pass axis data in AxisEventArgs.
 */
namespace Quasaren.Controller
{
    public delegate void ControllerJoystickHandler(object sender, AxisEventArgs e);
}
