/*
 * Handshake message that Connect sends first. Its request has no parameters, and SetXML copies
 * four values from the child elements of the reply node.
 */
using System;
using System.Xml;

namespace Calteto
{
	public class GetInfo : Messages.Msg
	{
		public string ProtocolID { get; set; }
        public string ProtocolVersion { get; set; }
        public DateTime DateTime { get; set; }
        public string DefaultLanguage { get; set; }

        private const string requestName = "GetInfo";
        override public string RequestName => requestName;

        private static string requestCall = "<RequestCall><RequestName>GetInfo</RequestName><Params/></RequestCall>";

        public GetInfo() : base()
        {
        }

        #region IProtocol Interface

        public override void SetXML(XmlNode xn)
        {
            ProtocolID = xn["ProtocolID"].InnerText;
            ProtocolVersion = xn["ProtocolVersion"].InnerText;
            // DateTime.Parse uses the current culture and throws FormatException on text it cannot
            // read; a missing element throws NullReferenceException.
            DateTime = DateTime.Parse(xn["DateTime"].InnerText);
            DefaultLanguage = xn["DefaultLanguage"].InnerText;
        }

        public override string GetRequestXML()
        {
            return CreateMessage(requestCall);
        }

        #endregion
    }
}
