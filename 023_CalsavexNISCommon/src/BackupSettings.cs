using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BackupSettings
    {
        public BackupSettings()
        {
        }

        public bool IncludeLogs { get; set; }

        public bool IncludeReports { get; set; }

        public BackupCommandOption Command { get; set; }

        /// <summary>
        /// Путь создания резервной копии
        /// Или файл для загрузки входящего бекапа
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// This is kept apart from Path, which can point either to the place a backup is created or
        /// to an incoming backup file.
        /// </summary>
        public string ServerPath { get; set; }

        /// <summary>
        /// Для скачивания по ФТП
        /// </summary>
        public string OriginalFileName { get; set; }

    }
}
