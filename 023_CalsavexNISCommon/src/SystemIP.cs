/*
 * Two base types for devices reached either over IP or over a serial line. SystemIP stores an
 * address and port, builds https base URLs from them and performs blocking HTTP GETs that return
 * the page text or null. SystemRS stores serial settings, copies them onto a SerialPort before
 * use, and picks the next COM number for a new device from those already configured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Xml.Serialization;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Quasaren.Common.Net;
using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SystemIP : CommonSystem, INetworkDeviceElement
    {
        public string IP { get; set; }
        public int Port { get; set; }

        public SystemIP() { }

        public SystemIP(string name, string ip, int port)
            : base(name)
        {
            IP = ip;
            Port = port;
        }

        /// <summary>
        /// Only records the address and port and reports success; no connection is attempted here.
        /// </summary>
        public virtual bool Connect(string ip, int port)
        {
            IP = ip;
            Port = port;
            return true;
        }

        protected virtual void OnPortChanged()
        {
        }

        /// <summary>
        /// Returns the body only for status 200; any other status, a timeout after the given
        /// milliseconds or any exception yields null, and the response is closed in every case.
        /// </summary>
        protected string SendRequest(string url, NetworkCredential user, int timeout = 1000)
        {
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Only this request skips the check of the device's certificate; other HTTPS
                // connections of the process keep the default validation.
                request.ServerCertificateValidationCallback = ValidateRemoteCertificate;
                request.Timeout = timeout;
                // Credentials are attached only when a user is given; otherwise the request goes
                // out without them.
                if (user != null)
                {
                    request.Credentials = user;
                    request.PreAuthenticate = true;
                }
                request.ServicePoint.ConnectionLimit = ServicePointManager.DefaultConnectionLimit;
                response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string pageString = "";
                    using (var stream = response.GetResponseStream())
                    {
                        // The body is decoded with code page 1252 regardless of any charset the
                        // server declares.
                        StreamReader reader = new StreamReader(stream, Encoding.GetEncoding(1252));
                        pageString = reader.ReadToEnd();
                        reader.Close();
                        stream.Close();
                        return pageString;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
            }
        }

        private static String MakeAddressUrlLK4(IPAddress ip, uint port)
        {
            switch (port)
            {
                case 0:
                case 80:
                    return string.Format("https://{0}", ip.ToString());
                default:
                    return string.Format("https://{0}:{1}", ip.ToString(), port);
            }
        }

        protected string GetUrl()
        {
            // IPAddress.Parse throws a FormatException when IP is not a valid address, so IP must
            // be set before a URL is built.
            return HttpAPI.MakeAddressUrl(IPAddress.Parse(IP), (uint)Port);
        }

        protected string GetUrlLk4()
        {
            return MakeAddressUrlLK4(IPAddress.Parse(IP), (uint)Port);
        }

        private static bool ValidateRemoteCertificate(object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return true;
        }


    }

    [Serializable]
    public class SystemRS : CommonSystem
    {
        public int Com { get; set; }
        [XmlIgnore]
        public string PortName
        {
            // Built from Com, so Com 3 becomes COM3; it is not stored when the object is
            // serialized.
            get { return "COM" + Com.ToString(); }
        }
        public int BaudRate { get; set; }
        public System.IO.Ports.Parity ParityRS { get; set; }
        public int DataBits { get; set; }
        public System.IO.Ports.StopBits StopBitsRS { get; set; }
        public bool RtsEnable { get; set; }
        public bool DtrEnable { get; set; }

        /// <summary>
        /// The port object is not serialized; after deserialization it can be null, which
        /// SetSerialSettings handles by creating a new one.
        /// </summary>
        [NonSerialized]
        protected System.IO.Ports.SerialPort serialport = new System.IO.Ports.SerialPort();
        protected int readTimeout = 2000;
        protected int writeTimeout = 2000;

        public SystemRS() { }
        public SystemRS(string name, int comNb, int baudRate)
            : base(name)
        {
            // New devices default to 8 data bits, no parity and one stop bit, with RTS and DTR
            // raised.
            ParityRS = System.IO.Ports.Parity.None;
            DataBits = 8;
            StopBitsRS = System.IO.Ports.StopBits.One;
            RtsEnable = true;
            DtrEnable = true;
            Com = comNb;
            BaudRate = baudRate;
        }

        protected void SetSerialSettings()
        {
            if (serialport == null)
                serialport = new System.IO.Ports.SerialPort();
            // An open port is closed before its settings are replaced, so the caller has to open
            // it again afterwards.
            if (serialport.IsOpen)
                serialport.Close();
            serialport.BaudRate = BaudRate;
            serialport.PortName = PortName;
            serialport.DataBits = DataBits;
            serialport.StopBits = StopBitsRS;
            serialport.Parity = ParityRS;
            serialport.RtsEnable = RtsEnable;
            serialport.DtrEnable = DtrEnable;
            serialport.ReadTimeout = readTimeout;
            serialport.WriteTimeout = writeTimeout;
        }

        public static int GetFirsFreeCom(List<AppObject> oldAppObjects)
        {
            int freeCom = 1;
            if (oldAppObjects != null)
            {
                // The next number is one above the highest COM in use, so gaps are not reused:
                // devices on COM2 and COM5 give 6, and a null list or one with no SystemRS gives
                // 1.
                var comNbs = oldAppObjects.Where(ob => ob is SystemRS).Select(ob => (ob as SystemRS).Com);
                if (comNbs.Count() > 0)
                    freeCom = comNbs.Max() + 1;
            }
            return freeCom;
        }

    }
}
