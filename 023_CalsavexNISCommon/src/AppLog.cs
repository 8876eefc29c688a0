/*
 * Records events raised by the application itself, stamped with the local time when created.
 * ObjectId is left out of XML serialization, and CanRefreshUsers picks out the start, restart and
 * stop events.
 */
using System;
using Logs.Enum;
using Calsavex.NIS.Common;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AppLog:Log
    {
        [System.Xml.Serialization.XmlIgnore()] 
        public long ObjectId { get; set; }
        
        public string DevName { get; set; }

        public AppLog() { }

        /// <summary>
        /// Only the type, description and DateTime.Now reach the base constructor, so ObjectId and
        /// DevName keep their defaults until set by the caller.
        /// </summary>
        public AppLog(LogType type, string description)
            : base(type, description, DateTime.Now)
        {

        }

        public override Log Copy
        {
            get
            {
                return Cloner.CloneObject<AppLog>(this);
            }
        }

        /// <summary>
        /// True only for Application_Start, Application_Restart and Application_Stop; every other
        /// LType gives false, including the backup, report and SNMP types listed below.
        /// </summary>
        public bool CanRefreshUsers
        {
            get
            {
                switch (LType)
                {
                    case LogType.Application_Start:
                    case LogType.Application_Restart:
                    case LogType.Application_Stop:
                        return true;

                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// The event types logged by the application itself (a new array on each read).
        /// </summary>
        public static LogType[] PossibleLogTypesList =>
            new LogType[]
            {
                LogType.Application_Start, LogType.Application_Restart, LogType.Application_Stop,
                LogType.ApplicationReaction_Execute, LogType.BackupStart, LogType.BackupEnded, LogType.BackupErrorOccured,
                LogType.Report_Execute, LogType.Report_Error, LogType.Report_NotGenerated, LogType.EMailNotSend,
                LogType.SMSNotSend, LogType.LicenseLimitDisconnection, LogType.SNMPBindDown, LogType.SNMPCommunicationEstablished,
            };
    }
}
