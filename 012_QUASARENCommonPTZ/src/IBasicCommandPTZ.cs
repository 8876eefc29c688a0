/*
 * Declares a contract for sending one basic PTZ camera function at a given speed.
 */
using Quasaren.Common.Enums.PTZ;

namespace QUASARENCommon.PTZ
{
	public interface IBasicCommandPTZ
	{
		void PTZBasicCommand(PTZcameraFunction Order, int Speed);
	}
}
