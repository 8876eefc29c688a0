using System;

namespace Quasaren.Common.Structs
{
    /// <summary>
    /// A log entry sent from one server to another, with the id of the server it came from
    /// (<see cref="Static.ServerId.UnicId"/>), so that a server knows its own entries.
    /// </summary>
    [Serializable]
    public class TransportLog
    {
        public CurrentLog Log { get; set; }
        public Guid ServerId { get; set; }
    }
}
