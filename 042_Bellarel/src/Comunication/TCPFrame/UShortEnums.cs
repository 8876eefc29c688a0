namespace Bellarel.Comunication.TCPFrame
{
    /// <summary>
    /// Range sites
    /// </summary>
    public enum RangeSide
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Site A
        /// </summary>
        SideA = 0,
        /// <summary>
        /// Site B
        /// </summary>
        SideB = 1
    }
    
    /// <summary>
    /// Sources for shunt monitoring
    /// </summary>
    public enum ShuntMonitoringSource
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// Alarm
        /// </summary>
        Alarm,
        /// <summary>
        /// Tamper
        /// </summary>
        Tamper,
        /// <summary>
        /// Alarm and tamper
        /// </summary>
        AlarmTamper,

        // Names the server side uses; the values are flags, so ALARM | VIOLATION is AlarmTamper.
        NONE = None,
        ALARM = Alarm,
        VIOLATION = Tamper,
    }
}
