namespace Quasaren.Common.Enums
{
    /// <summary>
    /// State of a checked parameter, such as a disk (see HddStatus.CheckDiskStatus).
    /// </summary>
    public enum ParamStatus
    {
        Unknown = 0,
        None,
        NotSet,
        ParamUninitialized,
        Ok,
        UnderAverage,
        InBadCondition,
        Bad,
        Damage,
        Failure,
        NotAccessible,
        Unsupported,
        Empty,
        Off,

        OK = Ok
    }

    /// <summary>
    /// Format byte that leads a payload written by NSerializer.
    /// </summary>
    public enum ECmdSerializationType : byte
    {
        SerializedBinary = 0,
        SerializedSOAP = 1,
        ArrayByte = 2
    }

    /// <summary>
    /// Recording mode of a channel: off, or on (recording by schedule and alarms); rtp marks a
    /// channel that only relays a stream.
    /// </summary>
    public enum RecMode
    {
        Off = 0,
        AlarmRecord = 1,
        rtp = 2,

        OFF = Off
    }

    /// <summary>
    /// Category a grantable object is listed under when rights are assigned.
    /// </summary>
    public enum grantsType
    {
        General = 0,
        Devices,
        Cameras
    }
}

namespace Quasaren.Common
{
    /// <summary>
    /// Run state of a playback (virtual) camera.
    /// </summary>
    public enum VirtualCameraState
    {
        None = 0,
        Stop,
        Play
    }
}
