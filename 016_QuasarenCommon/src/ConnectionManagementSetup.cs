/*
 * Holds connection management settings, stores them as XML in the configuration directory and
 * reads them back from there.
 */
using Seldelor.Utilities.Serializers;
using Quasaren.Save;
using System.Collections.Generic;
using System.IO;

namespace Quasaren.Common
{
    public class ConnectionManagementSetup
    {
        /// <summary>
        /// The path is built once per process from the configuration directory, and SaveToFile and
        /// LoadFromFile both use it.
        /// </summary>
        static string cfg = System.IO.Path.Combine(SaveClass.ConfigurationDirectory, "ConnectionManagementSetup.xml");

        public bool AutoDisconnectingActive { get; set; } = false;

        public List<int> PermanentlyConnectedDevices { get; set; } = new List<int>();

        public int IdleTime { get; set; } = 1;

        public int UserConnectionLimit { get; set; } = 1;

        public bool UserConnectionLimitActive { get; set; } = false;

        public ConnectionManagementSetup()
        {

        }

        public bool SaveToFile()
        {
            return SaveClass.SaveAsXML(cfg, this, false);       
        }

        public static ConnectionManagementSetup LoadFromFile()
        {
            return SaveClass.LoadFromXML<ConnectionManagementSetup>(cfg, null);
        }
    }
}
