/*
 * Holds server settings as public fields: the language, the port, and the report and backup paths.
 */
using System;
using Translation;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class ServerSettingsPacket
    {
        public LanguageName LanguageName;
        public ushort Port;
        public string ReportsPath;
        public string BackupPath;
    }
}
