namespace QUASARENCommon.PTZ
{
	/// <summary>
	/// A video element that takes both basic camera functions and continuous joystick movement.
	/// </summary>
	public interface IPTZ : IBasicCommandPTZ, IJoystickPTZ
	{
	}
}
