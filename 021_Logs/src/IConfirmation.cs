/*
 * Requires a settable LogId; Int64 is the same type as long.
 */
using System;

namespace Logs
{
    public interface IConfirmation
    {
        Int64 LogId { get; set; }
    }
}
