/*
 * Export requests and responses share ExportData, which holds a time window (a start plus a length
 * in seconds), an output format and the stream path inherited from StreamPath. CopyParameters
 * moves exactly those four values, and both derived constructors call it when given a source, so a
 * response can be built from the request it answers. Owner is excluded from binary and XML
 * serialization and is not copied, so it stays null until set.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;
using Quasaren.Common.Interfaces.Devices;

namespace DorteZa.Command
{
    [Serializable]
    public class ExportData : StreamPath
    {
        [NonSerialized]
        IDradeRa owner = null;

        public ExportDataState State { get; set; }


        public DateTime TimeStart { get; set; }
        public int TotalSeconds { get; set; }
        /// <summary>
        /// TimeEnd is derived rather than stored: a start of 10:00:00 with TotalSeconds 90 gives
        /// 10:01:30.
        /// </summary>
        public DateTime TimeEnd { get { return TimeStart.AddSeconds(TotalSeconds); } }
        public DataFormat Format { get; set; }

        /// <summary>
        /// The key joins format, path and both window ends. Both times use the fixed "en" culture
        /// and the yyyy-MM-dd HH:mm:ss pattern, so the same export yields the same string on any
        /// machine.
        /// </summary>
        public string IdentificationName { get { return $"{Format.ToString()}_{Path}_{TimeStart.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.GetCultureInfoByIetfLanguageTag("en"))}_{TimeEnd.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.GetCultureInfoByIetfLanguageTag("en"))}"; } }

        public void CopyParameters(ExportData req)
        {
            this.TimeStart = req.TimeStart;
            this.TotalSeconds = req.TotalSeconds;
            this.Format = req.Format;
            this.Path = req.Path;
        }

        #region PRIVATE

        [XmlIgnore]
        public IDradeRa Owner { get => owner; set => owner = value; }
        #endregion
    }


    [Serializable]
    public class ExportDataRequest : ExportData
    {
        public bool Audio { get; set; }
        public bool Video { get; set; }

        public bool POS { get; set; }

        public int ExportIsPosnet { get; set; }

        public int MaxFileSize { get; set; }

        /// <summary>
        /// Audio and Video are forced to true after copying; POS, ExportIsPosnet and MaxFileSize
        /// stay false or 0 unless set later.
        /// </summary>
        public ExportDataRequest(ExportData req = null)
        {
            if (req != null) CopyParameters(req);
            Audio = true;
            Video = true;
        }
    }

    [Serializable]
    public class ExportDataResponse : ExportData
    {
        public string FolderName { get; set; }
        public int Progress { get; set; } = 0;
        public string Message { get; set; } = null;
        
        public ExportDataResponse(ExportData req = null)
        {
            if (req != null) CopyParameters(req);
        }
    }
}
