/*
 * Adds logging of ILoggableItem lists or arrays at four levels to the string-based ILogger.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Seldelor.Utilities.Logger
{
    public interface IItemsLogger : ILogger
    {
        #region Information

        void Information(List<ILoggableItem> informations);
        void Warning(List<ILoggableItem> informations);
        void Error(List<ILoggableItem> informations);
        void Debug(List<ILoggableItem> informations);

        void Information(params ILoggableItem[] informations);
        void Warning(params ILoggableItem[] informations);
        void Error(params ILoggableItem[] informations);
        void Debug(params ILoggableItem[] informations);

        #endregion

        #region Exception

        /// <summary>
        /// When these arguments are left out, the compiler fills in the caller's source file path
        /// and member name.
        /// </summary>
        void Error(Exception ex, [CallerFilePath] String sourceFilePath = "", [CallerMemberName] String memberName = "");
 
        #endregion
    }
}
