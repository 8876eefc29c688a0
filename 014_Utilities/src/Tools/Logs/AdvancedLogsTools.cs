/*
 * A base logger. Derived classes set the directory, file name and size limit through protected
 * setters, then write prefixed lines and separator lines. Every line goes to this instance's
 * engine along with the current LogFileName.
 */
using System.Linq;

namespace Utilities.Tools.Logs
{
    using System.Text;

    using Seldelor.Utilities.Logger;

    /// <summary>
    /// A base for loggers that write to one file. Each instance has its own engine.
    /// </summary>
    public abstract class AdvancedLogsTools
    {
        private IFileLogger logEngine;

        public string LogDirectory
        {
            get { return logEngine.LogDirectory; }
            protected set { logEngine.LogDirectory = value; }
        }
        public string LogFileName
        {
            get { return logEngine.LogFileName; }
            protected set { logEngine.LogFileName = value; }
        }
        public int LogFileMaxSize
        {
            get { return logEngine.MaxFileSize; }
            protected set { logEngine.MaxFileSize = value; }
        }

        public AdvancedLogsTools()
        {
            // Each instance starts with its own engine, with default directory, file name and
            // size limit.
            logEngine = new FileLogger("");
        }

        protected void AddLog(string prefix, params string[] data)
        {
            // Each data element is followed by one space, so prefix "[A] " with "x" and "y" gives
            // "[A] x y ".
            string text = prefix + ConvertToString(data);
            AddLog(text);
        }

        protected void AddSeparator(int length, char separatorChar)
        {
            // Repeats the character length times, so 5 and '-' give "-----". A negative length
            // makes Enumerable.Repeat throw.
            string separator = string.Concat(Enumerable.Repeat(separatorChar, length));
            AddLog(separator);
        }

        private void AddLog(string text)
        {
            logEngine.AddLog(text, this.LogFileName, true);
        }

        private static string ConvertToString(string[] array)
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (var arrayElement in array)
            {
                stringBuilder.Append(arrayElement);
                stringBuilder.Append(' ');
            }

            return stringBuilder.ToString();
        }
    }
}
