using System;

namespace Calteto.CaltetoDB
{
    #region CaltetoDBAuditTrailEvent
    /// <summary>
    /// A plain holder for one parsed audit event. Operation, SubjectType and IsExit keep the
    /// server's raw integer codes.
    /// </summary>
    public  class CaltetoDBAuditTrailEvent
    {
        #region CTOR
        public CaltetoDBAuditTrailEvent()
        {
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Event identifier
        /// </summary>
        public int EventID { get; set; }
        /// <summary>
        /// Event date and time
        /// </summary>
        public DateTime EventDateTime { get; set; }
        /// <summary>
        /// Operation table
        /// </summary>
        public int Operation { get; set; }
        /// <summary>
        /// Is the event an exit
        /// </summary>
        public int IsExit { get; set; }
        /// <summary>
        /// External door id
        /// </summary>
        public string DoorID { get; set; }
        /// <summary>
        /// Subject table
        /// </summary>
        public int SubjectType { get; set; }
        /// <summary>
        /// Subject id
        /// </summary>
        public string SubjectID { get; set; }
        #endregion
    }
    #endregion
}
