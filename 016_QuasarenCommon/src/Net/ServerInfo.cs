/*
 * Serializable description of a server: its name, startup time and version, with the version
 * readable as a Version object or as a string.
 */
using System;

namespace Quasaren.Common.Net
{    
    [Serializable]
    public class ServerInfo
    {
        string ServerName;
        Version ServerVersion;
        DateTime StartUpTime;

        public Version QuasarenVersion { get { return ServerVersion; } }

        public string Name
        {
            get { return ServerName; }
            set { ServerName = value; }
        }

        public string Version
        {
            get { return ServerVersion?.ToString(); }
            // An unparseable string leaves the version null, since TryParse sets its out value to
            // null on failure.
            set { System.Version.TryParse(value, out ServerVersion); }
        }

        public DateTime StartupTime
        {
            get { return StartUpTime; }
            set { StartUpTime = value; }
        }
    }
}
