/*
 * Renames element tags in the panels XML file by plain text replacement, turning MyRestart into
 * imageIndexElement and nullValue into defaultValue, then writes the file back in place. Only
 * exact opening and closing tags without attributes are matched. A missing file makes the update
 * return false. Any read or write error is logged and rethrown to the caller.
 */
using System;
using System.IO;

namespace Server.Core.ConfigurationUpdater
{
    class MyRestartRefactoringUpdater : ConfigurationUpdaterBase
    {
        public MyRestartRefactoringUpdater(string configurationDirectory, string logDirectory) : base(configurationDirectory, logDirectory, new Version("1.10.0.0"))
        {
        }

        public override bool PerformUpdate(Version version)
        {
            // The path is built by plain concatenation, so ConfigurationDirectory must already end
            // with a directory separator.
            string filePath = ConfigurationDirectory + @"Calsavex.NIS.Common.Panels.xml";
            if (!File.Exists(filePath))
                return false;
            try
            {
                string xmlStr = File.ReadAllText(filePath);
                xmlStr = xmlStr.Replace("<MyRestart>", "<imageIndexElement>");
                xmlStr = xmlStr.Replace("</MyRestart>", "</imageIndexElement>");
                xmlStr = xmlStr.Replace("<nullValue>", "<defaultValue>");
                xmlStr = xmlStr.Replace("</nullValue>", "</defaultValue>");
                File.WriteAllText(filePath, xmlStr);
                return true;
            }
            catch (Exception e)
            {
                Log("reafactoring " + e.ToString());
                throw;
            }
        }
    }
}
