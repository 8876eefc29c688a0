/*
 * Logging contract for information and error messages. Error takes an optional exception that
 * defaults to null.
 */
using System;

namespace Calsavex.NIS.Common.CDG
{
    public interface ILogger
    {
        void Information(string msg);
        void Error(string msg, Exception ex = null);
    }
}
