/*
 * Plays sound files one after another without blocking the caller. PlayFileOrAddToQueue puts a
 * path on a concurrent queue and starts a background thread when none is running. That thread
 * plays queued files synchronously until the queue is empty. The single instance is created on
 * first access to Instance.
 */
namespace Quasaren.Common
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Media;
    using System.Threading;

    public class AudioPlayer
    {
        static AudioPlayer singleton = null;

        public static AudioPlayer Instance
        {
            get
            {
                if (singleton == null)
                    singleton = new AudioPlayer();

                return singleton;
            }
        }

        private AudioPlayer()
        {
            files = new ConcurrentQueue<string>();
        }

        private void PlayFileSync(string file)
        {
            try
            {
                // Missing paths are skipped, and a playback exception is only logged, so the loop
                // goes on to the next file.
                if (File.Exists(file))
                {
                    using (var player = new SoundPlayer(file))
                    {
                        player.PlaySync();                       
                    }
                }
            }
            catch (Exception e)
            {
                Root.LogSystemObject.AddLogException("PlayFileSync: " + e.Message);
            }
        }

        ConcurrentQueue<string> files;

        private void PlayAllSounds()
        {
            string file = string.Empty;
            while (files.TryDequeue(out file))
                PlayFileSync(file);

            // Clearing the field lets the next enqueue start a fresh thread.
            playerThread = null;
        }

        Thread playerThread = null;

        public void PlayFileOrAddToQueue(string filename)
        {           
            files.Enqueue(filename);

            // If a thread is still draining, no new one starts; the running loop dequeues this
            // file too.
            if (playerThread == null || !playerThread.IsAlive)
            {
                playerThread = new System.Threading.Thread(PlayAllSounds);
                playerThread.IsBackground = true;
                playerThread.Start();
            }
        }
    }
}
