using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Devices.Events;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Getter;
using Quasaren.Common.Interfaces.Images;
using Quasaren.Common.Base.CommonBaseLib;
using Quasaren.Common.Base.CommonBaseLib.MaskObjectCmd;

namespace Quasaren.Devices
{
    /// <summary>
    /// Kinds of device events, from motion detection and connection changes to alarms, video
    /// settings and I/O.
    /// </summary>
    public enum QUASARENEventType { MoveDetection, Disconnected, Connected, Alarm, VideoSettingsChanged, IO }
}
