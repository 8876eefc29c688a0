/*
 * Forwards every logging call unchanged to an inner IItemsLogger set through SetLoger. Each method
 * uses a null-conditional call, so all calls do nothing until SetLoger runs, or after it is given
 * null, and lists passed in are left as they are.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Seldelor.Utilities.Logger.Implementation
{
    public class SimpleLogger : IItemsLogger
    {
        public SimpleLogger()
        {
        }

        private IItemsLogger Logger { get; set; }

        public void SetLoger(IItemsLogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// The List overloads hand over the caller's list itself, so an inner SectionLogger clears
        /// it while building the description.
        /// </summary>
        public void Information(List<ILoggableItem> informations)
        {
            Logger?.Information(informations);
        }

        public void Warning(List<ILoggableItem> informations)
        {
            Logger?.Warning(informations);
        }

        public void Error(List<ILoggableItem> informations)
        {
            Logger?.Error(informations);
        }
        public void Debug(List<ILoggableItem> informations)
        {
            Logger?.Debug(informations);
        }
        /// <summary>
        /// The array is passed on as-is, so the inner logger's params overload receives it without
        /// a new array being built.
        /// </summary>
        public void Information(params ILoggableItem[] informations)
        {
            Logger?.Information(informations);
        }

        public void Warning(params ILoggableItem[] informations)
        {
            Logger?.Warning(informations);
        }

        public void Error(params ILoggableItem[] informations)
        {
            Logger?.Error(informations);
        }
        public void Debug(params ILoggableItem[] informations)
        {
            Logger?.Debug(informations);
        }

        /// <summary>
        /// CallerFilePath and CallerMemberName are filled in at the call site of this method.
        /// Passing them on explicitly keeps the original caller's file and member in the log
        /// instead of this class's.
        /// </summary>
        public void Error(Exception ex, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
        {
            Logger?.Error(ex, sourceFilePath, memberName);
        }

        public void Debug(string Debug)
        {
            Logger?.Debug(Debug);
        }

        public void Information(string log)
        {
            Logger?.Information(log);
        }

        public void Warning(string log)
        {
            Logger?.Warning(log);
        }

        public void Error(string log)
        {
            Logger?.Error(log);
        }

        public void Debug(string text, Exception ex)
        {
            Logger?.Debug(text, ex);
        }

        public void Information(string text, Exception ex)
        {
            Logger?.Information(text, ex);
        }

        public void Warning(string text, Exception ex)
        {
            Logger?.Warning(text, ex);
        }

        public void Error(string text, Exception ex)
        {
            Logger?.Error(text, ex);
        }
    }
}
