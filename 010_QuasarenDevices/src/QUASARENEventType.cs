/*
 * Lists the kinds of device event: motion, connection changes, alarm, video settings and IO.
 */
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces;

namespace Quasaren.Devices
{
    public enum QUASARENEventType { MoveDetection, Disconnected, Connected, Alarm, VideoSettingsChanged, IO }
}
