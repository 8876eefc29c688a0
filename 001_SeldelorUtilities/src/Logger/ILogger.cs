/*
 * Offers four log levels (debug, information, warning and error), each taking either plain text or
 * text with an exception.
 */
using System;
using System.Runtime.CompilerServices;

namespace Seldelor.Utilities.Logger
{
    public interface ILogger
    { 
        #region Strings

        void Debug(String log);
        void Information(String log);
        void Warning(String log);
        void Error(String log);

        void Debug(String text, Exception ex);
        void Information(String text, Exception ex);
        void Warning(String text, Exception ex);
        void Error(String text, Exception ex);
 
        #endregion
    }
}
