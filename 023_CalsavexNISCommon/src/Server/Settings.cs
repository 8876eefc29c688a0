/*
 * Server settings whose reports folder path defaults to "Reports" appended directly to the
 * application base directory; Init only writes a log entry.
 */
using System;
using Utilities;
using Utilities.Enums;

namespace Calsavex.NIS.Common.Server
{
    public class Settings : ConfigurationBase<Settings, ConfigurationFactory<Settings>>
    {
        public string ReportsPath { get; set; }
        public Settings()
        {
            ReportsPath = AppDomain.CurrentDomain.BaseDirectory + @"Reports";
        }

        public void Init()
        {
            LogsTools.AddLog("Server Settings Loaded", LogSectionType.UserLevel, LogsType.Manager);
        }

        protected override bool CreateAlways => true;
    }
}
