/*
 * Audio setup contract that adds codec, bitrate, gain, sampling frequency and name settings to
 * ISetup, plus an AudioEnabledDisabled event.
 */
using Quasaren.Common.Base.Config.Audio;

namespace Quasaren.Common.Interfaces.Devices
{
    public interface ISetupAudio : ISetup
    {
        int Bitrate { get; set; }
        CodecAudio Codec { get; set; }
        string Description { get; set; }
        bool EnabledPtz { get; set; }
        int Gain { get; set; }
        string Name { get; set; }
        int SamplingFrequency { get; set; }

        event System.EventHandler AudioEnabledDisabled;

    }
}
