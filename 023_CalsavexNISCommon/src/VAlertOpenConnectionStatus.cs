namespace Calsavex.NIS.Common {
    /// <summary>
    /// Datastructure for open connection status of alarm server
    /// </summary>
    public enum VAlertOpenConnectionStatus {
        /// <summary>
        /// Succeed is 0 and failure codes start at 10, so every other defined value is a failure.
        /// </summary>
        Succeed = 0,
        ConnectionFailed = 10,
        EmptyPortName = 11,
    }
}
