/*
 * Keeps two static text-logging delegates that start bound to a do-nothing handler, plus a
 * lock-guarded helper that appends time-stamped lines to a file in the working directory.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool
{
    public class DisplayEngine
    {
        private static Object o = new Object();

        public delegate void WriteText(string text);
        public static WriteText WriteLog;
        public static WriteText WriteLog2;

        public static void DisplayNull(string text)
        {
            
        }

        private static void DisplayToFile(string text)
        {
            lock (o)
            {
                using (System.IO.StreamWriter file = System.IO.File.AppendText("dscneoLog.TXT"))
                {
                    file.WriteLine(DateTime.Now.ToString("hh:mm:ss.fff") + text);
                }
            }
        }

        /// <summary>
        /// Subscribing DisplayNull keeps both delegates non-null, so callers can invoke them
        /// directly.
        /// </summary>
        static DisplayEngine()
        {
            WriteLog += DisplayNull;
            WriteLog2 += DisplayNull;
        }
    }
}
