/*
 * Two small RTSP contracts. IRtspDevice adds a port to the full IP device contract, while
 * IRtspCamera stands alone and carries only a path string.
 */
using System.Drawing.Design;
using Quasaren.Common;
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Base.Config;
using Quasaren.Common.Enums;
using Quasaren.Common.Base;
using Quasaren.Common.Enums.Devices;
using Quasaren.Common.Playback;
using Quasaren.Common.Base.Time;
using Quasaren.Common.Base.Config.Audio;


namespace Quasaren.Common.Interfaces.Devices.IP
{
    public interface IRtspDevice : IDeviceIP
    {
        int RtspPort { get; set; }
    }

    public interface IRtspCamera
    {
        string Path { get; set; }
    } 
}
