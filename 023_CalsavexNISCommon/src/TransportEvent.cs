using System;
using Quasaren.Common.Base;
using System.Xml.Serialization;
using Utilities;


namespace Calsavex.NIS.Common
{
    /// <summary>
    /// QUASAREN event class.
    /// </summary>
    [Serializable]
    [XmlType("TransportEvent")]
    public class TransportEvent
    {
        #region Public properties

        public int Id { get; set; }

        /// <summary>
        /// Date of the event.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Name of the event.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// IP address of the event.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// QUASAREN ID of the device.
        /// </summary>
        public int DevId { get; set; }

        /// <summary>
        /// Name of the device.
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// QUASAREN ID of the channel.
        /// </summary>
        public int ChannelId { get; set; }

        /// <summary>
        /// Name of the channel.
        /// </summary>
        public string ChannelName { get; set; }

        /// <summary>
        /// Name of the user.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// These fields are carried as received. The handling code uses only Type, Name, Date,
        /// DevId and ChannelId.
        /// </summary>
        public string SPriority { get; set; }
        public string ChanelNb { get; set; }
        public string Confirmed { get; set; }
        public string ConfirmedBy { get; set; }
        public string ConfirmedNote { get; set; }
        public string ConfirmedDate { get; set; }
        /// <summary>
        /// Server event type string that TranslateLogType maps to a log type. The spelling must
        /// match the cases there exactly.
        /// </summary>
        public string Type { get; set; }
        public string Recording { get; set; }
        public string Desc { get; set; }

        #endregion
    }
}
