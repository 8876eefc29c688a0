/*
 * Plays one alarm sound for a device in one of three ways, chosen by the voice setting's type:
 * text to speech through a speech synthesizer, or a gong or an audio file through a media player.
 * Events from the synthesizer and the player update IsPlaying and IsPaused and report each change
 * through the AnyAlarmIsPlaying callback. That callback must be assigned before any sound starts,
 * because every handler invokes it directly. Play opens and starts a file, Stop ends whichever
 * path is active, and Mute reuses Stop but keeps the synthesizer.
 */
using System;
using System.Speech.Synthesis;
using System.Windows.Media;
using System.Speech.AudioFormat;
using System.Threading;
using System.IO;
using System.Media;

namespace Calsavex.NIS.Common
{
    public class AlarmPlaySoundElement
    {
        public Action<bool> AnyAlarmIsPlaying;
        public SpeechSynthesizer speechObject = null;
        public VoiceSetting Voice { get; private set; }
        public string TextToSpeech { get; set; }
        public MediaPlayer mainMediaPlayer;
        public long DevId { get; private set; }
        /// <summary>
        /// Prompt that Stop cancels on the synthesizer; while it is null, nothing is cancelled.
        /// </summary>
        public Prompt curent = null;

        /// <summary>
        /// Replaces any earlier synthesizer with a new one at volume 100, the top of the
        /// synthesizer's 0 to 100 range, and wires its state, start and completion events.
        /// </summary>
        public void InitSpVoice()
        {
            speechObject = null;
            speechObject = new SpeechSynthesizer();
            speechObject.StateChanged += OnChangeSpeakState;
            speechObject.Volume = 100;
            speechObject.SpeakCompleted += OnEndStreamSpeech;
            speechObject.SpeakStarted += this.SpeechObject_SpeakStarted;      
        }
        /// <summary>
        /// All three ShouldStart properties are false when no voice setting is present, so such an
        /// element neither speaks nor plays.
        /// </summary>
        public bool ShouldStartReading {
            get { return Voice != null && Voice.VoiceType == Calsavex.NIS.Common.Voice.Other; }
           
        }

        public bool ShouldStartBanging
        {
            get { return Voice != null && Voice.VoiceType == Calsavex.NIS.Common.Voice.Gong; }

        }

        public bool ShouldStartPlayingFromFile
        {
            get
            {
                return Voice != null && Voice.VoiceType == Calsavex.NIS.Common.Voice.File;
            }
        }
        

        #region IsPlaying, IsPaused
        public bool IsPaused { get; private set; }
        public bool IsPlaying { get; private set; }
        #endregion

        /// <summary>
        /// Maps each pair of previous and new synthesizer states onto the two flags, then always
        /// reports IsPlaying. Example: Speaking to Paused gives IsPaused true and IsPlaying false.
        /// Speaking to Ready only clears IsPlaying and leaves IsPaused unchanged. Any pair not
        /// listed, such as Ready to Ready, also clears IsPlaying.
        /// </summary>
        private void OnChangeSpeakState(object sender, StateChangedEventArgs e)
        {
            Console.WriteLine("previous " + e.PreviousState.ToString() + " actual " +e.State.ToString());
            if (e.PreviousState == SynthesizerState.Ready && e.State == SynthesizerState.Speaking)
            {
                IsPaused = false;
                IsPlaying = true;
            }
            else if (e.PreviousState == SynthesizerState.Ready && e.State == SynthesizerState.Paused)
            {
                IsPaused = true;
                IsPlaying = false;
            }
            else if (e.PreviousState == SynthesizerState.Speaking && e.State == SynthesizerState.Ready)
            {
                IsPlaying = false;
            }
            else if (e.PreviousState == SynthesizerState.Speaking && e.State == SynthesizerState.Paused)
            {
                IsPaused = true;
                IsPlaying = false;
            }
            else if (e.PreviousState == SynthesizerState.Paused && e.State == SynthesizerState.Ready)
            {
                IsPaused = false;
                IsPlaying = false;
            }
            else if (e.PreviousState == SynthesizerState.Paused && e.State == SynthesizerState.Speaking)
            {
                IsPaused = false;
                IsPlaying = true;
            }
            else if (e.PreviousState == SynthesizerState.Paused && e.State == SynthesizerState.Paused)
            {
                IsPaused = true;
                IsPlaying = false;
            }
            else if (e.PreviousState == SynthesizerState.Speaking && e.State == SynthesizerState.Speaking)
            {
                IsPlaying = true;
            }
            else
            {
                IsPlaying = false;
            }
            
            AnyAlarmIsPlaying.Invoke(IsPlaying);
        }

        /// <summary>
        /// Stops and closes the current media before opening the new one, and reports false in
        /// between. IsPlaying turns true only later, when the player raises MediaOpened. A relative
        /// path makes the Uri constructor throw.
        /// </summary>
        public void Play(string fullPath)
        {
            mainMediaPlayer.Stop();
            AnyAlarmIsPlaying.Invoke(false);
            mainMediaPlayer.Close();
            mainMediaPlayer.Open(new Uri(fullPath));
            mainMediaPlayer.Play();
        }

        private void SpeechObject_SpeakProgress(object sender, SpeakProgressEventArgs e)
        {
            
        }

        private void SpeechObject_SpeakStarted(object sender, SpeakStartedEventArgs e)
        {
            IsPlaying = true;
            AnyAlarmIsPlaying.Invoke(true);
        }

        /// <summary>
        /// The synthesizer is created only for the Other voice type. The media player is always
        /// created and wired, since Play can be called whatever the type.
        /// </summary>
        public AlarmPlaySoundElement(VoiceSetting vs, long devid)
        {
            this.Voice = vs;
            this.DevId = devid;
            if(ShouldStartReading)
                InitSpVoice();
            mainMediaPlayer = new MediaPlayer();
            mainMediaPlayer.MediaFailed += MainMediaPlayer_MediaFailed;
            mainMediaPlayer.MediaEnded += MainMediaPlayer_MediaEnded;
            mainMediaPlayer.MediaOpened += MainMediaPlayer_MediaOpened;
        }

        private void MainMediaPlayer_MediaOpened(object sender, EventArgs e)
        {
            IsPlaying = true;
            AnyAlarmIsPlaying.Invoke(true);
        }

        /// <summary>
        /// Synthesizer errors arrive here rather than as thrown exceptions, so they are logged
        /// before the stopped state is reported.
        /// </summary>
        private void OnEndStreamSpeech(object sender, SpeakCompletedEventArgs e)
        {
            if(e.Error!=null)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SpeechReader speech synthesizer: ", e.Error);
            }
            IsPlaying = false;
            Console.WriteLine("End stream speech");
            AnyAlarmIsPlaying.Invoke(false);
        }

        private void MainMediaPlayer_MediaFailed(object sender, ExceptionEventArgs e) {
            Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SpeechReader MediaPlayerFailed: ", e.ErrorException);
            IsPlaying = false;
            AnyAlarmIsPlaying.Invoke(false);
        }

        private void MainMediaPlayer_MediaEnded(object sender, EventArgs e)
        {
            IsPlaying = false;
            AnyAlarmIsPlaying.Invoke(false);
        }

        public void Stop(bool stopPermanently = true)
        {
            // For gong and file voices the work is posted to the media player's dispatcher, so the
            // playing state is captured first. IsPlaying is set to false synchronously at the end
            // of this method, before the posted action runs.
            bool wasPlaying = IsPlaying;
            if (ShouldStartBanging || ShouldStartPlayingFromFile)
                this.mainMediaPlayer.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (wasPlaying == true)
                    {
                        this.mainMediaPlayer.Stop();
                        this.mainMediaPlayer.Close();
                        AnyAlarmIsPlaying.Invoke(false);
                    }
                }));
            else if (ShouldStartReading  && speechObject!= null)
            {
                // For speech, a running prompt is cancelled. A permanent stop also drops the
                // synthesizer, which the constructor creates only once, so later speech needs
                // InitSpVoice again.
                if (IsPlaying == true)
                {
                    if (curent != null) speechObject.SpeakAsyncCancel(curent);
                    if (stopPermanently)
                    {
                        curent = null;
                        speechObject = null;
                    }
                }                
            }
            IsPlaying = false;

        }

        /// <summary>
        /// Muting stops the sound but keeps the synthesizer. Unmuting only clears IsPaused after a
        /// 1 ms sleep and does not restart playback.
        /// </summary>
        public void Mute(bool isMuted)
        {
            if (isMuted)
                Stop(stopPermanently: false);
            else Thread.Sleep(1);
            IsPaused = isMuted;
        }
    }


}
