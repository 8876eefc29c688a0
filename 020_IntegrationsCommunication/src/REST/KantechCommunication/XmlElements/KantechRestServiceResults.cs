using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace IntegrationsCommunication.REST.KantechCommunication.XmlElements
{
    /// <summary>
    /// Reply of the SmartService to a command (door, relay, input, alarm system, logout).
    /// </summary>
    [Serializable]
    [XmlRoot("ServiceCommandResult")]
    public class KantechRestServiceCommandResult
    {
        public int? ResultCode { get; set; }

        public string StatusMessage { get; set; }

        /// <summary>
        /// The command succeeded: the service answered with result code 0.
        /// </summary>
        public bool IsOK()
        {
            return ResultCode == 0;
        }
    }

    /// <summary>
    /// Reply to a command that can carry a fault (picture upload); HasFault tells whether it does.
    /// </summary>
    [Serializable]
    [XmlRoot("ServiceCommandResultInfo")]
    public class KantechRestServiceCommandResultInfo
    {
        public int? ResultCode { get; set; }

        public string StatusMessage { get; set; }

        public KantechRestStandardFaultException Fault { get; set; }

        public bool HasFault
        {
            get { return Fault != null; }
        }
    }

    /// <summary>
    /// Fault reply of the SmartService. The SmartLink error number (see KantechRestTypes) is the
    /// first number in Message; GetErrorNb reads it into ErrorNb.
    /// </summary>
    [Serializable]
    [XmlRoot("StandardFault")]
    public class KantechRestStandardFaultException
    {
        public string Message { get; set; }

        [XmlIgnore]
        public int? ErrorNb { get; set; }

        public void GetErrorNb()
        {
            Match number = Regex.Match(Message ?? string.Empty, @"\d+");
            ErrorNb = number.Success ? int.Parse(number.Value) : (int?)null;
        }
    }

    /// <summary>
    /// Text of a SmartLink error code, as GetFriendlyErrorText returns it.
    /// </summary>
    [Serializable]
    [XmlRoot("FriendlyErrorCodeText")]
    public class KantechXmlFriendlyErrorCodeText
    {
        public string ErrorSmartlinkCode { get; set; }
    }
}
