using System;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Marks a channel that runs on the recording server itself; only such a channel plays its
    /// recordings from its own files (see VirtualCamera.GetVirtualCamera).
    /// </summary>
    public interface IServerClass
    {
    }

    /// <summary>
    /// The built-in RTSP server (Root.QuasarenRtspServer): it also takes sessions that another
    /// server's connection hands over to it.
    /// </summary>
    public interface IRtspServer : IServer
    {
        bool InjectExternalSession(IVideoSession session);
    }
}

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// A channel that gives still pictures of its video.
    /// </summary>
    public interface IPictureSource
    {
    }

    /// <summary>
    /// A device that sends thermal measurements with its video.
    /// </summary>
    public interface IThermalExtras
    {
    }

    /// <summary>
    /// A device that sends video-analytics events with its video.
    /// </summary>
    public interface IAnalyticsExtras
    {
    }
}

namespace Quasaren.Common.Interfaces.Devices.IP
{
    /// <summary>
    /// A device that has a web (HTTP) interface of its own.
    /// </summary>
    public interface IDeviceWeb
    {
    }
}

namespace Quasaren.Common.Interfaces.Devices.Alarm
{
    /// <summary>
    /// An alarm system whose panels are reached over a serial line.
    /// </summary>
    public interface IDeviceSystemSerial : IDeviceSystem
    {
    }
}

namespace Quasaren.Common.Interfaces.InputOutput
{
    public interface IInput_StreamLost : IInputBoolElement
    {
    }

    public interface IInput_StreamRecovered : IInputBoolElement
    {
    }

    public interface IInput_MotionDetection : IInputBoolElement
    {
    }

    public interface IInput_Sabotage : IInputBoolElement
    {
    }

    public interface IInput_ConnectionLost : IInputBoolElement
    {
    }

    public interface IInput_HddError : IInputBoolElement
    {
    }
}

namespace Quasaren.Common.Enums.InputOutput
{
    /// <summary>
    /// Keys of the input list of a device (see Device.GetInputsCollection).
    /// </summary>
    public enum IND_INPUT_OUTPUT
    {
        DIGITAL_INPUTS = 0
    }
}

namespace Quasaren.Controller.Interfaces
{
    /// <summary>
    /// The clock of a player; a paused playback camera steps by it.
    /// </summary>
    public interface IPlayer
    {
        DateTime CurrentTime { get; }
    }
}
