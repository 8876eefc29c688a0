/*
 * Builds an Encoder.ReadKey request from optional encoder, timeout and flag settings, and parses
 * the reply into a Key holding the ROM code and, when asked for, the state of two lockers. Key and
 * LockerData are plain holders the caller reads after SetXML has run. ReturnLockerData drives both
 * sides: Params uses it to request locker data, and SetXML uses it to decide whether to parse that
 * data.
 */
using System;
using System.Text;
using System.Xml;

using Calteto.Enums;
using Calteto.Messages;

namespace Calteto.Encoder
{
    public class Key
    {
        public Key()
        {
        }

        public string ROMCode { get; set; }
        /// <summary>
        /// Stays null unless the read was made with ReturnLockerData set.
        /// </summary>
        public LockerData LockerData { get; set; }
    }
    
    public class LockerData 
    {
        public LockerData()
        {
        }
        public string LockerID { get; set; }
        public LockerStatus LockerStatus { get; set; }
        public string LockerID2 { get; set; }
        public LockerStatus LockerStatus2 { get; set; }
    }
    
    internal class OrderReadKey : Msg
    {
        #region CONSTANTS

        private static string requestCall = "<RequestCall><RequestName>Encoder.ReadKey</RequestName>";
        private static string requestCallRest = "</RequestCall>";

        private const string requestName = "Encoder.ReadKey";

        #endregion CONSTANTS
        public OrderReadKey() 
        {
            
        }

        public string EncoderID { get; set; }
        public int Timeout { get; set; }
        public bool ReturnROMCode { get; set; }
        public bool ReturnLockerData { get; set; }
        public bool SkipKeyRemoval { get; set; }

        /// <summary>
        /// The key read from the encoder by the last reply.
        /// </summary>
        public Key Key { get; private set; }

        #region OVERRIDES
        public override string RequestName { get { return requestName; } }
        
        /// <summary>
        /// Reads the ROM code from the first child. ReturnLockerData must keep the value it had
        /// when the request was built, because it decides whether the second child is parsed as
        /// locker data.
        /// </summary>
        public override void SetXML(XmlNode xn)
        {
            //Read key 
            XmlNode n = xn.FirstChild;
            Key key = new Key();
            key.ROMCode = n.InnerText;
            //Optional (ReturnLockerData = true)
            if(this.ReturnLockerData)
            {
                //LockerData
                n = xn.ChildNodes[1];

                LockerData dataLocker = new LockerData();

                // The status text is parsed as an integer and cast to LockerStatus. 1 gives closed
                // and 3 gives unknown, while an undefined value such as 7 is kept as is and counts
                // as not unknown.
                dataLocker.LockerStatus = (LockerStatus)int.Parse(n["LockerStatus"].InnerText.ToString());
                // The LockerID element is read only when the status is not unknown, so a reply
                // with status 3 may leave it out and LockerID stays null.
                if (dataLocker.LockerStatus != LockerStatus.unknown)
                {
                    dataLocker.LockerID = n["LockerID"].InnerText;
                }

                dataLocker.LockerStatus2 = (LockerStatus)int.Parse(n["LockerStatus2"].InnerText.ToString());
                if (dataLocker.LockerStatus2 != LockerStatus.unknown)
                { 
                    dataLocker.LockerID2 = n["LockerID2"].InnerText;
                }

                key.LockerData = dataLocker;
            }
            // Each reply replaces Key with a new object, so nothing from an earlier read is kept.
            Key = key;
        }

        public override string GetRequestXML()
        {
            string requestxml = requestCall;
            requestxml += Params();
            requestxml += requestCallRest;
            return CreateMessage(requestxml);
        }

        #endregion OVERRIDES

        #region PRIVATE METHODS
        /// <summary>
        /// Returns a Params element even when nothing is set, in which case it is empty. True flags
        /// become 1 and false ones are left out. Example: EncoderID E1 with ReturnROMCode true
        /// gives
        /// &lt;Params&gt;&lt;EncoderID&gt;E1&lt;/EncoderID&gt;&lt;ReturnROMCode&gt;1&lt;/ReturnROMCode&gt;&lt;/Params&gt;.
        /// </summary>
        private string Params()
        {
            string res = "";
            res = "<Params>";
            if (!String.IsNullOrEmpty(EncoderID))
                 res += "<EncoderID>" + System.Security.SecurityElement.Escape(EncoderID) + "</EncoderID>";
            if (Timeout > 0)
                res += "<Timeout>" + Timeout + "</Timeout>";
            if (ReturnROMCode)
                res += "<ReturnROMCode>" + 1 + "</ReturnROMCode>";
            if (ReturnLockerData)
                res += "<ReturnLockerData>" + 1 + "</ReturnLockerData>";
            if (SkipKeyRemoval)
                res += "<SkipKeyRemoval>" + 1 + "</SkipKeyRemoval>";
            res += "</Params>";
            return res;
        }


        #endregion PRIVATE METHODS
    }
}
