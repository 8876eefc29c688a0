/*
 * Declares joystick-style PTZ control: set X, Y and Z values, then stop the movement.
 */
namespace QUASARENCommon.PTZ
{
	public interface IJoystickPTZ
	{
		void SetPTZ(double X, double Y, double Z);
		void StopPTZ();
	}
}
