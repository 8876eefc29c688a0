/*
 * Server lifecycle states from Stopped 0 to ReadOnlyMode 5, with XmlIgnore aliases.
 */
using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Enum with torlaren server state.
    /// </summary>
    public enum TorlarenServerState
    {
        Stopped = 0,
        Running = 1,
        Starting = 2,
        Stopping = 3,
        RestoringBackup = 4,
        ReadOnlyMode = 5,
        [System.Xml.Serialization.XmlIgnore] Run = Running,
        [System.Xml.Serialization.XmlIgnore] Receiving = Running,
        /// <summary>
        /// Null is an alias of Stopped, value 0, which is also what an unset field holds.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] Null = Stopped
    }
}
