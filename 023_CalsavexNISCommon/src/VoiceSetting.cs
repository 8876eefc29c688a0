/*
 * Serializable voice settings. File is left out of XML, and the constructor creates it empty.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VoiceSetting
    {
        public VoiceSetting()
        {
            if (File == null)
            {
                File = new NIS.Common.ClientSide.TransferedFile();
            }
        }

        public Calsavex.NIS.Common.Voice VoiceType { get; set; }
        public string VoiceValue { get; set; } 

        [XmlIgnore]
        public NIS.Common.ClientSide.TransferedFile File { get; set; }

        public string VoiceFileName { get; set; }
        /// <summary>
        /// XmlSerializer calls ShouldSerialize methods by name, so VoiceFileName is written only
        /// when it is non-empty.
        /// </summary>
        public bool ShouldSerializeVoiceFileName()
        {
            return !String.IsNullOrEmpty(VoiceFileName);
        }
        public long VoiceFileId
        {
            get;
            set;
        }
        public bool ShouldSerializeVoiceFileId()
        {
            // Likewise, VoiceFileId is left out when it is 0.
            return VoiceFileId != 0;
        }
    }
}
