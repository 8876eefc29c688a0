using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Speech.Synthesis;

namespace Calsavex.NIS.Common.ClientSide.Audio
{
    /// <summary>
    /// The console's voice. Texts are read with the console's message voice; each alarm gets the
    /// sound of its element's voice setting (an installed voice reads it, a gong, or an audio file
    /// from the Audio folder; Default takes the console's alert voice), which stops when the alarm
    /// is muted or when StopReading is called.
    /// </summary>
    public class SpeechReader
    {
        private static readonly string AudioFolder = AppDomain.CurrentDomain.BaseDirectory + "Audio\\";

        private SpeechSynthesizer reader;

        public static SpeechReader Instance { get; } = new SpeechReader();

        private SpeechSynthesizer Reader => reader ?? (reader = new SpeechSynthesizer());

        public IEnumerable<InstalledVoice> InstalledVoices => Reader.GetInstalledVoices();

        /// <summary>
        /// Selects the console's message voice for the texts read by AddToQueue.
        /// </summary>
        public void ActiveVoice()
        {
            var voice = ClientSide.Instance.MessageVoice;
            if (voice != null && voice.VoiceType == Voice.Speech)
            {
                SelectVoice(Reader, voice.VoiceValue);
            }
        }

        /// <summary>
        /// Reads the text after the texts already queued. Nothing is read while the console has no
        /// message voice.
        /// </summary>
        public void AddToQueue(string text)
        {
            var voice = ClientSide.Instance.MessageVoice;
            if (string.IsNullOrEmpty(text) || voice == null || voice.VoiceType != Voice.Speech)
            {
                return;
            }
            ActiveVoice();
            Reader.SpeakAsync(text);
        }

        /// <summary>
        /// Stops the texts and the sounds of every alarm.
        /// </summary>
        public void StopReading()
        {
            reader?.SpeakAsyncCancelAll();
            foreach (var alarm in Visualization.Instance.AlarmList.ToList())
            {
                alarm.AlarmSound?.Stop();
            }
        }

        /// <summary>
        /// Gives the alarm the sound of its voice setting and plays it, unless the alarm is muted.
        /// An alarm whose voice is None stays silent.
        /// </summary>
        public void AddAlarmSound(ILogAdapter alarm)
        {
            VoiceSetting voice = (alarm.Log as Alarm)?.AlarmVoice;
            if (voice == null || voice.VoiceType == Voice.Default)
            {
                voice = ClientSide.Instance.AlertVoice;
            }
            if (voice == null || voice.VoiceType == Voice.None || voice.VoiceType == Voice.Default)
            {
                return;
            }
            alarm.AlarmSound = new AlarmPlaySoundElement(voice, alarm.DeviceId)
            {
                AnyAlarmIsPlaying = playing => { },
                TextToSpeech = alarm.TypeDescription + " " + alarm.DeviceName
            };
            if (!alarm.IsAlarmMuted)
            {
                Play(alarm.AlarmSound);
            }
        }

        /// <summary>
        /// Follows the alarm's mute state: a muted alarm's sound stops, an unmuted one plays again.
        /// </summary>
        public void Mute(ILogAdapter log)
        {
            if (log?.AlarmSound == null)
            {
                return;
            }
            log.AlarmSound.Mute(log.IsAlarmMuted);
            if (!log.IsAlarmMuted)
            {
                Play(log.AlarmSound);
            }
        }

        private static void Play(AlarmPlaySoundElement sound)
        {
            if (sound.ShouldStartReading)
            {
                if (sound.speechObject == null)
                {
                    sound.InitSpVoice();
                }
                SelectVoice(sound.speechObject, sound.Voice.VoiceValue);
                sound.curent = sound.speechObject.SpeakAsync(sound.TextToSpeech);
            }
            else if (sound.ShouldStartBanging)
            {
                SystemSounds.Exclamation.Play();
            }
            else if (sound.ShouldStartPlayingFromFile)
            {
                // Element voices are stored under their file id, the console's alert voice under
                // its file name (ClientSide.SaveAlarmVoiceFiles, ConfigClientSettings).
                string path = AudioFolder + (sound.Voice.VoiceFileId > 0
                    ? sound.Voice.VoiceFileId + Path.GetExtension(sound.Voice.VoiceFileName)
                    : sound.Voice.VoiceFileName);
                if (File.Exists(path))
                {
                    sound.Play(path);
                }
            }
        }

        /// <summary>
        /// Voices are stored by their description; an unknown one leaves the current voice.
        /// </summary>
        private static void SelectVoice(SpeechSynthesizer synthesizer, string description)
        {
            var installed = synthesizer.GetInstalledVoices().FirstOrDefault(v => v.Enabled && v.VoiceInfo.Description == description);
            if (installed != null)
            {
                synthesizer.SelectVoice(installed.VoiceInfo.Name);
            }
        }
    }
}
