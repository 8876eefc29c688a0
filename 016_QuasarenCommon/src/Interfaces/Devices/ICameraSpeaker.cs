using System;

namespace Quasaren.Common.Interfaces.Devices
{
    /// <summary>
    /// Sends audio back to a camera; call PlayAudioSampleOnCamera only when CanSpeak is true.
    /// </summary>
    public interface ICameraSpeaker
    {
        /// <summary>
        /// Odtwarza sample audio na kamerze.
        /// </summary>
        /// <param name="data">tablica Int16 sample</param>
        /// <returns>true jest ok, false problem</returns>
        bool PlayAudioSampleOnCamera(short[] data);
        /// <summary>
        /// true informuje ¿e mo¿na mówiæ do kamery.
        /// </summary>
        bool CanSpeak { get; }

        /// <summary>
        /// Closes the back-audio link; returns whether it succeeded.
        /// </summary>
        bool DisconnectBackAudio();
    }
}
