/*
 * Plain holder pairing an integer id with a timestamp.
 */
using System;


namespace Quasaren.InputOutputCommon.RecordingsEvents
{
    public class StreamConnectionInfo
    {
        public int Id { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
