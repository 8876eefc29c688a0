/*
 * Forwards Bellarel's error and information events to LogsTools.AddLogToFile under the logger's
 * Name, prefixing each line with ERROR: or INFO:; the detailed Error overload also adds frame text
 * and walks the exception chain.
 */
using System;
using System.ComponentModel;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Adapts the Bellarel library's logging interface to LogsTools; every entry is written under
    /// Name as the log name.
    /// </summary>
    public class BellarelLogger : Bellarel.Common.IBellarelLogger
    {
        public BellarelLogger()
        {
            Name = "";
        }
        public string Name { get; set; }
        public BellarelLogger(string name)
        {
            Name = name;
        }
        public void Error(string text, Bellarel.Common.BellarelExceptionEventArgs ev)
        {
            string desc = text + " " + ev.Description;
            // Frame text is appended only when ev is the frame-carrying subtype and its Frame is
            // set; a plain event contributes just its Description.
            Bellarel.Common.BellarelExceptionFrameEventArgs frameEvent = ev as Bellarel.Common.BellarelExceptionFrameEventArgs;
            if (frameEvent != null && frameEvent.Frame != null)
                desc += " " + frameEvent.Frame.ToString();

            if (ev.BellarelException != null)
            {
                Exception exception = ev.BellarelException;
                // Writes one line per exception in the InnerException chain, each repeating desc,
                // so an exception wrapping one inner exception yields two lines.
                while (exception != null)
                {
                    LogsTools.AddLogToFile("ERROR: " + desc + exception.Message, Name, false);
                    exception = exception.InnerException;
                }
            }
            else
            {
                // With no exception attached, a single line is written.
                LogsTools.AddLogToFile("ERROR: " + desc, Name, false);
            }
        }

        public void Information(Bellarel.Common.BellarelEventArgs ev)
        {
            LogsTools.AddLogToFile("INFO: " + ev.Description, Name, false);
        }

        public void Error(Bellarel.Common.BellarelEventArgs ev)
        {
            LogsTools.AddLogToFile("ERROR: " + ev.Description, Name, false);
        }
    }
}
