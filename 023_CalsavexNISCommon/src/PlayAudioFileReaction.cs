/*
 * Plays an audio file in the client application. Details shows only the file's name. The two
 * static helpers fetch the file from the server through MessagesSender and save it under an
 * "Audio" folder in the application's base directory, creating that folder when needed. They
 * return whether the save succeeded; a missing file or any exception gives false, and exceptions
 * are also written to the file log.
 */
using System;
using Utilities;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PlayAudioFileReaction : ApplicationReaction
    {
        /// <summary>
        /// Path and IdPath are public fields, not properties, unlike most reaction settings.
        /// </summary>
        public string Path;

        public string IdPath;

        public PlayAudioFileReaction() { }

        protected override string Details
        {
            get
            {
                string details = "";
                string fileName = System.IO.Path.GetFileName(Path);
                if (!String.IsNullOrEmpty(fileName))
                {
                    details = $"({fileName})";
                }

                return details;
            }
        }

        /// <summary>
        /// This overload saves the fetched file under the name saveAs instead of the server path,
        /// so the local file can be named apart from its source.
        /// </summary>
        public static bool TryToGetAudioFileFromServer(string path, string saveAs)
        {
            try
            {
                var file = MessagesSender.Instance.GetAudioFile(path);

                if (file != null)
                {
                    if (!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Audio\\"))
                    {
                        System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Audio\\");
                    }

                    // The result is whatever SaveAudioFileOnClient reports. The target is
                    // BaseDirectory + "Audio\\" + saveAs, so saveAs is taken relative to that
                    // folder.
                    return file.SaveAudioFileOnClient(AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + saveAs);
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddLogToFile("TryToGetAudioFromServer: " + path + " " + ex.Message);
            }

            return false;

        }

        public static bool TryToGetAudioFileFromServer(string path)
        {
            try
            {
                var file = MessagesSender.Instance.GetAudioFile(path);

                if (file != null)
                {
                    if (!System.IO.Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Audio\\"))
                    {
                        System.IO.Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Audio\\");
                    }

                    // Here the server path itself becomes the local name under "Audio\\"; a path
                    // with folders maps to subfolders of that directory.
                    return file.SaveAudioFileOnClient(AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + path);
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddLogToFile("TryToGetAudioFromServer: " + path + " " + ex.Message);
            }

            return false;

        }
    }
}
