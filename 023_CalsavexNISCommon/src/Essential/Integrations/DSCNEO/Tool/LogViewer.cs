/*
 * Appends raw text lines to a log file in the working directory; a static lock serialises writers
 * across instances, and any exception is swallowed so logging does not disturb the caller.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Tool
{
    public class LogViewer
    {
        #region fields
        static Object forlock = new Object();
        #endregion

        #region public methodss
        public static void WriteToFile(string text)
        {
            try
            {
                lock (forlock)
                {
                    // The file is opened and disposed on each call, so it is not held open between
                    // writes.
                    using (System.IO.StreamWriter file = System.IO.File.AppendText("log.txt"))
                    {
                        file.WriteLine(text);
                    }
                }
            }
            catch(Exception)
            { }
        }
        #endregion
        #region ctor
        public LogViewer()
        {

        }
        #endregion
    }
}
