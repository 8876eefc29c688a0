/*
 * Holds the connection and login settings for one service endpoint and builds the base address
 * from them. The full constructor fills the address fields, fixed date and time formats and a
 * fresh random operator key. The parameterless constructor only sets the shared default timeout.
 * GetUri chooses between the domain and the IP address according to ConnectionWay, and
 * DateTimeFormat is rebuilt from its three parts on every read. CompareTo only reports whether the
 * login date-time option differs.
 */
using System;
using System.Security.Policy;

namespace IntegrationsCommunication.REST.KantechCommunication
{
    public class KantechBaseRestParam : IRestConfigurationBase, IComparable
    {
        /// <summary>
        /// Connection timeout along with server responce in seconds
        /// </summary>
        public int Timeout { get; set; }

        public KantechConnectBy ConnectionWay { get; set; }

        /// <summary>
        /// Leaves the address, login and format fields null, zero or false, and only applies
        /// KantechRestStaticClass.DefaultConnectionTimeout.
        /// </summary>
        public KantechBaseRestParam()
        {
            if (Timeout == 0)
            {
                Timeout = KantechRestStaticClass.DefaultConnectionTimeout;
            }
        }

        public KantechBaseRestParam(KantechConnectBy connect,String ip,String domain,int port, String protocol = "http")
        {
            ConnectionWay = connect;
            IpAddress = ip;
            Domain = domain;
            Port = port;
            Protocol = protocol;
            ConnectedProgramKey = "YOUR-CONNECTED-PROGRAM-KEY";
            // Gets a new random GUID string for each instance; ReinitializeOperatorLoginKey
            // replaces it the same way.
            OperatorLoginKey = Guid.NewGuid().ToString();
            TimeFormat = "HH:mm:ss";
            DateFormat = "yyyy-MM-dd";

            Timeout = KantechRestStaticClass.DefaultConnectionTimeout;
        }


        public void ReinitializeOperatorLoginKey()
        {
            OperatorLoginKey = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Returns 1 when obj is a KantechBaseRestParam whose UseDateTimeFormatOnLogin differs. It
        /// returns 0 in every other case, including null or another type; no other field is
        /// compared.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj != null)
            {
                KantechBaseRestParam other = obj as KantechBaseRestParam;
                if (other != null)
                {
                    if (UseDateTimeFormatOnLogin != other.UseDateTimeFormatOnLogin)
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }

        public Uri GetUri()
        {
            return new Uri(String.Format("{0}://{1}:{2}/",Protocol,(ConnectionWay == KantechConnectBy.Domain)?Domain:IpAddress,Port));
        }

        public string IpAddress { get; set; }
        public string DateFormat { get; set; }
        public string TimeFormat { get; set; }
        public string DateTimeSeparator { get; set; }
        /// <summary>
        /// DateTimeSeparator is set by neither constructor, so it stays null until assigned, and
        /// concatenation then adds nothing, e.g. yyyy-MM-dd and HH:mm:ss give yyyy-MM-ddHH:mm:ss.
        /// </summary>
        public string DateTimeFormat { get { return DateFormat + DateTimeSeparator + TimeFormat; } }
        public Boolean UseDateTimeFormatOnLogin { get; set; }
        public int Port { get; set; }
        public String Protocol { get; set; }
        // log in to service
        public string Login { get; set; }
        public string Domain { get; set; }
        public string Password { get; set; }
        public string ConnectedProgramKey { get; set; } // used for encoding
        public String OperatorLoginKey { get; set; }
    }
}
