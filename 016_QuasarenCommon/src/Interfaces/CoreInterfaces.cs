using System;
using System.Threading.Tasks;
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Sink for the messages an object writes while it is opened or closed (see IInit).
    /// </summary>
    public interface ICmd
    {
        void AddText(string text, WarningsCode code, object sender);
    }

    /// <summary>
    /// Two-phase life of a configured object: OpenInit after loading, CloseInit before saving or
    /// shutting down. Both return an empty string or a message.
    /// </summary>
    public interface IInit
    {
        string OpenInit(ICmd cmd);
        string CloseInit(ICmd cmd);
    }

    /// <summary>
    /// An object of the video system that has an id, a name and a state text (devices, cameras,
    /// inputs).
    /// </summary>
    public interface IQuasarenObject
    {
        int QuasarenId { get; set; }
        int QuasarenDBId { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string TextState { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        bool AllowControl { get; set; }
        bool IsDisposedQuasarenObject { get; set; }
    }

    /// <summary>
    /// Marks an object that is saved as part of the configuration.
    /// </summary>
    public interface IConfigurationSave
    {
    }

    /// <summary>
    /// Decodes a frame in place; the result is read with GetDecodedData.
    /// </summary>
    public interface IDecoder
    {
        ReturnCode DecodeFrame(ref DataFrame data);
        object GetDecodedData();
        void InitDecoder();
    }

    /// <summary>
    /// Playback controls of a recording.
    /// </summary>
    public interface IPlayable
    {
        void PlayablePlay();
        int PlayableFillDay(DateTime date, bool onlyCache);
        void PlayableStop();
        void PlayableNextFrame(bool useTime);
        void PlayableNextFullFrame();
        void PlayableBack();
        void PlayableBackFrame();
        void PlayablePause();
        void PlayablePauseForward();
        void PlayablePauseBack();
    }

    /// <summary>
    /// A playback channel whose device limits how many cameras play at once (see IMaxPlayback).
    /// </summary>
    public interface ILimitedPlayback
    {
    }

    /// <summary>
    /// A device whose firmware can be migrated to a newer version.
    /// </summary>
    public interface IMigrable
    {
        bool FirmwareIsSupported();
        Task<bool> Migrate();
    }

    public interface IClose
    {
    }

    /// <summary>
    /// The operator wake-check (see Sleeper).
    /// </summary>
    public interface ISleeper
    {
    }

    /// <summary>
    /// The recording alerts of the system (see RecordingsEvents).
    /// </summary>
    public interface IRecordingsEvents
    {
    }
}

namespace Quasaren.Common.Interfaces.InputOutput
{
    /// <summary>
    /// An input that reports a value to the scenario engine.
    /// </summary>
    public interface IInputElement
    {
    }

    /// <summary>
    /// An input made of several inputs.
    /// </summary>
    public interface IInputBaseElementMulti : IInputBaseElement
    {
    }

    /// <summary>
    /// Inputs that come from a camera's extra detections (thermal).
    /// </summary>
    public interface IInput_CameraExtras : IInputBaseElement
    {
    }

    /// <summary>
    /// Inputs that come from the application itself (logins, operator checks).
    /// </summary>
    public interface IInput_SystemEvents : IInputBaseElement
    {
    }

    public interface IInput_UserClickedBadButton : IInput_SystemEvents, IInputBoolElement
    {
        DateTime Stamp { get; set; }
    }
}

namespace Quasaren.Common.Interfaces.Decoder
{
    /// <summary>
    /// An object that takes the frames of a stream (a recorder).
    /// </summary>
    public interface IDataReceiver
    {
    }
}
