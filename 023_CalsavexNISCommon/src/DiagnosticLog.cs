/*
 * A device log entry that adds one untyped Value, which can hold any object.
 */
using System;

namespace Calsavex.NIS.Common
{
    public class DiagnosticLog : DeviceLog
    {
        public DiagnosticLog()
        {

        }

        public Object Value { get; set; }
    }
}
