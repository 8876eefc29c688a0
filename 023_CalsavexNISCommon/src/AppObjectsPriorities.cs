/*
 * Holds a list of element priorities that is loaded and saved through a database-backed
 * configuration base class, and keeps each priority's voice audio file on disk in step with that
 * list. Save runs SaveVoice on every item and then hands the list to the base save. SaveVoice
 * deletes the old audio file, writes the new one and records its id, and Save clears the voice of
 * any item where this fails. BufferFilesFromServer works the other way: it loads each stored audio
 * file back into its voice object and drops voices whose file is missing. LAppObjectsPriorities
 * and Items share one backing list.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AppObjectsPriorities : ItemsConfigurationFromDataBase<AppObjectsPriorities, ElementPriority, AppObjectsPrioritiesXml>
    {
        #region Ctor
        public AppObjectsPriorities()
        {
            
        }
        #endregion

        #region Properties
        #region public properties
        /// <summary>
        /// This is the serialized form of the list. Items exposes the same list to the base class
        /// but is marked XmlIgnore, so the data appears only once in the XML.
        /// </summary>
        public System.Collections.Generic.List<ElementPriority> LAppObjectsPriorities
        {
            get { return _priorityList; }
            set { _priorityList = value; }
        }
        #endregion
        #endregion

        #region private properties
        private System.Collections.Generic.List<ElementPriority> _priorityList;
        #endregion

        #region Methods

        [XmlIgnore]
        public override System.Collections.Generic.List<ElementPriority> Items
        {
            get { return _priorityList; }
            set { _priorityList = value; }
        }
        protected override bool CreateAlways => true;
        protected override bool UseTypes => true;

        /// <summary>
        /// Targets the Audio folder under the base directory, using the voice's id plus the
        /// extension of its original file name; for example, id 7 with name a.wav gives 7.wav. The
        /// folder is created first if it is missing. The id is reset to -1 only when a file was
        /// found and deleted.
        /// </summary>
        private void RemoveAudioFile(ElementPriority item)
        {
            if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Audio\\"))
            {
                Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Audio\\");
            }
            string filePath = AppDomain.CurrentDomain.BaseDirectory + "\\Audio\\" + item.Voice.VoiceFileId.ToString() + Path.GetExtension(item.Voice.VoiceFileName);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
                item.Voice.VoiceFileId = -1;
            }
        }
        /// <summary>
        /// Returns true when there is no voice or the voice was handled. Returns false when a file
        /// voice ends without a positive id or without file data, or when an exception was thrown
        /// and logged.
        /// </summary>
        private bool SaveVoice(ElementPriority item)
        {
            var res = false;
            try
            {
                if (item.Voice != null)
                {
                    if (item.Voice.VoiceType == Voice.File)
                    {
                        // The previous file is removed before the new one is written, so a changed
                        // voice does not leave its old file behind.
                        if (item.Voice.VoiceFileId != -1)
                        {
                            RemoveAudioFile(item);
                        }

                        if (item.Voice.File != null)
                        {
                            item.Voice.VoiceFileId = item.Voice.File.SaveAudioFile();
                        }
                        if (item.Voice.VoiceFileId <= 0 || item.Voice.File == null)
                        {
                            // some error - do not save voice
                            return false;
                        }
                    }
                    else
                    {
                        // A non-file voice keeps no audio file, so any file left from an earlier
                        // file voice is deleted.
                        RemoveAudioFile(item);
                    }
                }
                res = true;
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("AppObjectsPriorities error on save voice ", ex);
            }
            return res;
        }

        /// <summary>
        /// A failed voice is set to null instead of stopping the save, so the other items and the
        /// list itself are still saved.
        /// </summary>
        public override bool Save(System.Collections.Generic.List<ElementPriority> newItems)
        {
            foreach (var item in newItems)
            {
                if (!SaveVoice(item))
                {
                    item.Voice = null;
                }
            }
            return base.Save(newItems);
        }

        public void BufferFilesFromServer()
        {
            var needToSave = false;
            foreach (var priority in LAppObjectsPriorities)
            {
                if (priority.Voice != null)
                {
                    if (priority.Voice.VoiceType == Voice.File && priority.Voice.VoiceFileId != -1)
                    {
                        // The extension stays empty when no file name was recorded, so the lookup
                        // uses the bare id, such as 7 instead of 7.wav.
                        var fileExt = "";
                        if (!string.IsNullOrEmpty(priority.Voice.VoiceFileName))
                        {
                            fileExt = Path.GetExtension(priority.Voice.VoiceFileName);
                        }
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Audio\\" +
                                        priority.Voice.VoiceFileId.ToString() + fileExt))
                        {
                            priority.Voice.File.BufferFromFile(AppDomain.CurrentDomain.BaseDirectory + "Audio\\" +
                                                               priority.Voice.VoiceFileId.ToString() + fileExt);
                        }
                        else
                        {
                            priority.Voice = null;
                            needToSave = true;
                        }
                    }
                }
            }
            // drop voices whose audio files are missing
            if (needToSave)
            {
                Save();
            }
        }
        #endregion

    }
}
