/*
 * Internal PTZ send contract taking a protocol, a device id, X, Y and Z, the function codes and
 * extra int parameters.
 */
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.PTZ;

namespace Quasaren.Common.Interfaces.PTZ
{
    internal interface IPTZControlable
    {
        ReturnCode PTZsendCommand(PTZprotocolType cameraProtocol, byte deviceID, int X, int Y, int Z, PTZfunctionMain functionMain, PTZcameraFunction function, params int[] param);
    }
}
