using Quasaren.Common.Enums;
using System;
using System.ComponentModel;
using Quasaren.Common.Interfaces.Decoder;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Interface for Device channel (Camera, RTPcamera, AudioDevice, etc.)
    /// </summary>
    public interface IChannel : IQuasarenObject, IInit
    {
        /// <summary>
        /// Returns channel index in the device
        /// </summary>
        int Index { get; }
        
        /// <summary>
        /// Returns channel device.
        /// </summary>
        IDevice Device { get; }

        /// <summary>
        /// Gets or sets whether camera is in recording mode (recoding is ON or OFF).
        /// There are 3 recording modes: <see cref="RecMode" /> 
        /// </summary>
        [Bindable(true)]
        bool IsRecording { get; }

        /// <summary>
        /// Gets or sets recording mode
        /// </summary>
        RecMode RecordingMode { get; set; }

        /// <summary>
        /// Gets whether camera is in recording mode (recoding is ON or OFF).
        /// There are 3 recording modes. Same as <see cref="IsRecording"/>
        /// </summary>
        bool IsRecordSpace { get; }

        /// <summary>
        /// Gets whether camera is in playback mode.
        /// </summary>
        bool IsPlayback { get; }        

        /// <summary>
        /// Handles data that has arrived on the channel.
        /// </summary>
        void ProcessDataInput();

        /// <summary>
        /// Gets whether Device&apos;s Channel is AudioInput 
        /// (e.g. Device supports audio in functionality and this channel is connected)
        /// </summary>
        bool IsAudioIn { get; }

        /// <summary>
        /// Gets whether Device&apos;s Channel is AudioOutput 
        /// <remarks>Not implemented yet</remarks>
        /// </summary>
        bool IsAudioOut { get; }

        /// <summary>
        /// Statistics of this channel.
        /// </summary>
        ICameraStats CameraStats { get; set; }

        /// <summary>
        /// Given index should be "01" for cameras, etc.
        /// </summary>
        string PublicIndex { get; }
    }
}
