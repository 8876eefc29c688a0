// Stand-in for the OAP interface of a Unite messaging server, for tests and tries on 127.0.0.1.
// A plain TCP peer: it reads the XML requests of a client (AES-decrypting the Data element when
// the request is encrypted), keeps them for inspection and answers each one from its content:
// an acceptance status (200, 403 for a service it does not know, 407 before addClient, 401 when
// the Data cannot be decrypted), availability and delivery statuses when the header asks for
// them, and the handset's reply to an availability query, a message with confirmation request
// or an interactive message. Push sends a request of a handset to the client's own port, as the
// server does for subscribed services. Written from the client's wire format only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace UniteStandIn
{
    public class StandInUniteServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<XElement> requests = new List<XElement>();
        private readonly List<XElement> responses = new List<XElement>();
        private readonly Encoding utf8 = new UTF8Encoding(false);
        private int clientPort;
        private bool registered;
        private int pushed;

        /// <param name="aesKey">Pass phrase of AES-256 ECB (its UTF-8 bytes are the key), or null.</param>
        public StandInUniteServer(string aesKey = null)
        {
            AesKey = aesKey;
            listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        public string AesKey { get; set; }

        /// <summary>Raw text of every message read, encrypted ones as they came.</summary>
        public List<string> Raw { get; } = new List<string>();

        /// <summary>Decrypted requests of the client so far, in order.</summary>
        public List<XElement> Requests
        {
            get { lock (requests) return requests.ToList(); }
        }

        /// <summary>Waits for a decrypted request of the client that matches.</summary>
        public XElement WaitForRequest(Func<XElement, bool> match, int timeoutMs = 5000) => WaitFor(requests, match, timeoutMs);

        /// <summary>Waits for a decrypted response of the client that matches.</summary>
        public XElement WaitForResponse(Func<XElement, bool> match, int timeoutMs = 5000) => WaitFor(responses, match, timeoutMs);

        public static string ServiceOf(XElement request) => (string)request.Element("Body")?.Attribute("service");

        /// <summary>
        /// Sends an OA-XML request from handset number "from" to the client's port; returns its id.
        /// </summary>
        public string Push(string from, string serviceBody)
        {
            var id = "5e" + Interlocked.Increment(ref pushed).ToString("x4");
            var xml = "<OAP-request id=\"" + id + "\" version=\"4.0\"><Header><From>" + from + "</From></Header>" +
                      "<Body service=\"OA-XML\"><service version=\"1.0\"><Id>" + id + "</Id>" + serviceBody + "</service></Body></OAP-request>";
            using (var client = new TcpClient("127.0.0.1", clientPort))
            {
                var bytes = utf8.GetBytes(Seal(xml, AesKey != null) + "\n");
                client.GetStream().Write(bytes, 0, bytes.Length);
            }
            return id;
        }

        private XElement WaitFor(List<XElement> list, Func<XElement, bool> match, int timeoutMs)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (DateTime.Now < end)
            {
                lock (list)
                {
                    var found = list.FirstOrDefault(match);
                    if (found != null)
                        return found;
                }
                Thread.Sleep(20);
            }
            return null;
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// Messages have no length prefix: the text read is joined until it parses as whole
        /// top-level elements.
        /// </summary>
        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var buffer = new byte[8192];
            var decoder = utf8.GetDecoder();
            var text = new StringBuilder();
            try
            {
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    var chars = new char[decoder.GetCharCount(buffer, 0, read)];
                    decoder.GetChars(buffer, 0, read, chars, 0);
                    text.Append(chars);
                    XElement all;
                    try
                    {
                        all = XElement.Parse("<all>" + text + "</all>");
                    }
                    catch (System.Xml.XmlException)
                    {
                        continue;
                    }
                    text.Clear();
                    foreach (var message in all.Elements())
                        Answer(stream, message);
                }
            }
            catch (Exception) { }
            finally
            {
                client.Close();
            }
        }

        private void Answer(NetworkStream stream, XElement message)
        {
            lock (Raw)
                Raw.Add(message.ToString());
            var id = (string)message.Attribute("id") ?? "";
            var encrypted = ((int?)message.Attribute("encryption") ?? 0) > 0;
            if (encrypted)
            {
                try
                {
                    var plain = utf8.GetString(Cipher(false, Convert.FromBase64String(message.Element("Data").Value)));
                    message.Element("Data").ReplaceWith(XElement.Parse("<Data>" + plain + "</Data>").Elements());
                }
                catch (Exception)
                {
                    Send(stream, Status(id, 1, 401), false);
                    return;
                }
            }
            if (message.Name.LocalName == "OAP-response")
            {
                lock (responses)
                    responses.Add(message);
                return;
            }
            lock (requests)
                requests.Add(message);

            var service = ServiceOf(message);
            var header = message.Element("Header");
            int code = 200;
            if (service == "addClient")
            {
                registered = true;
                clientPort = (int?)header?.Element("Port") ?? 0;
            }
            else if (!registered)
                code = 407;
            else if (service == "removeClient")
                registered = false;
            else if (service == "subscriptionStart" || service == "subscriptionStop")
                code = message.Element("Body").Element("Service") != null ? 200 : 403;
            else if (service != "supervision" && service != "OA-XML")
                code = 403;

            Send(stream, Status(id, 1, code), encrypted);
            if (code != 200)
                return;
            if (header?.Element("AvailabilityStatus") != null)
                Send(stream, Status(id, 2, 200), encrypted);
            if (header?.Element("DeliveryStatus") != null)
                Send(stream, Status(id, 3, 200), encrypted);
            if (service == "OA-XML")
                Reply(stream, message, encrypted);
        }

        /// <summary>
        /// The handset's answer to the requests that wait for one, under the same service id.
        /// </summary>
        private void Reply(NetworkStream stream, XElement request, bool encrypted)
        {
            var service = request.Element("Body").Element("service");
            var serviceId = (string)service.Element("Id");
            var number = (string)request.Element("Header")?.Element("To") ?? "0";
            string body = null;
            if (service.Element("Availability_Query") != null)
                body = "<Availability_Response><Code>200</Code></Availability_Response>";
            else if (service.Element("Message_with_Confirmation_Request") != null)
                body = "<Message_Confirmation_Response><Status>confirmed</Status></Message_Confirmation_Response>";
            else if (service.Element("Interactive_Message") != null)
            {
                var choice = service.Descendants("Data_response").Select(x => x.Value).FirstOrDefault() ?? "";
                body = "<Interactive_Message_Response><Data_response>" + choice + "</Data_response></Interactive_Message_Response>";
            }
            if (body == null)
                return;
            var id = "5e" + Interlocked.Increment(ref pushed).ToString("x4");
            Send(stream, "<OAP-request id=\"" + id + "\" version=\"4.0\"><Header><From>" + number + "</From></Header>" +
                         "<Body service=\"OA-XML\"><service version=\"1.0\"><Id>" + serviceId + "</Id>" + body +
                         "</service></Body></OAP-request>", encrypted);
        }

        private static string Status(string id, int type, int code)
        {
            return "<OAP-response id=\"" + id + "\" version=\"4.0\" provider=\"Unite\"><Status><Type>" + type +
                   "</Type><Code>" + code + "</Code></Status></OAP-response>";
        }

        private void Send(NetworkStream stream, string xml, bool encrypted)
        {
            var bytes = utf8.GetBytes(Seal(xml, encrypted) + "\n");
            lock (stream)
                stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Moves everything under the root into an encrypted Data element.
        /// </summary>
        private string Seal(string xml, bool encrypted)
        {
            if (!encrypted)
                return xml;
            var root = XElement.Parse(xml);
            var content = string.Concat(root.Elements().Select(x => x.ToString(SaveOptions.DisableFormatting)));
            root.RemoveNodes();
            root.SetAttributeValue("encryption", 1);
            root.Add(new XElement("Data", Convert.ToBase64String(Cipher(true, utf8.GetBytes(content)))));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        private byte[] Cipher(bool encrypt, byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = utf8.GetBytes(AesKey);
                using (var transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                    return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
