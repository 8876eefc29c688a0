/*
 * Holds the time of the last successful connection and a report flag for the last attempt.
 */
using System;

namespace Quasaren.Common.Interfaces
{
    public interface IStatusConnectReport
    {
       DateTime lastDateSuccesedConnection { get; set; }
       bool lastTryConnectStateRaport { get; set; }
    }
}
