using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using CalreVan.Common;
using CalreVan.Encryption;
using CalreVan.Interfaces;
using CalreVan.OAXMLMessages;
using CalreVan.Request;
using CalreVan.Response;

namespace CalreVan
{
    /// <summary>
    /// Parses the text read from the sockets into OAP messages on its own thread. The text is
    /// joined until it holds whole top-level elements; each one is decrypted when its encryption
    /// attribute is set, read as an OAP-request or OAP-response and raised by OnMessageReceived.
    /// </summary>
    public class OAPQueueWorker
    {
        private static readonly XmlSerializer requestSerializer = new XmlSerializer(typeof(OAPRequest));
        private static readonly XmlSerializer responseSerializer = new XmlSerializer(typeof(OAPResponse));
        private static readonly XmlSerializer serverHeaderSerializer = new XmlSerializer(typeof(OAPServerHeader));
        private static readonly OAPServiceFunctionsDictionary serviceFunctions = new OAPServiceFunctionsDictionary();
        private static readonly Dictionary<string, XmlSerializer> bodySerializers = new Dictionary<string, XmlSerializer>();

        private BlockingCollection<string> queue = new BlockingCollection<string>();
        private Thread worker;
        private string pending = "";

        public OAPConnectionParameters Parameters { get; set; }
        public Encoding Encoding { get; set; } = new UTF8Encoding(false);
        public ICipherAlgorithm Encryption { get; set; }

        public event EventHandler<IOAPXMLPackage> OnMessageReceived;
        public event EventHandler<OAPExceptionEventArgs> OnError;

        public void AddMessage(string text)
        {
            try
            {
                queue.Add(text);
            }
            catch (InvalidOperationException)
            {
                // Stopped: text that comes in while disconnecting is dropped.
            }
        }

        public void Start()
        {
            if (worker != null && worker.IsAlive && !queue.IsAddingCompleted)
                return;
            if (queue.IsAddingCompleted)
                queue = new BlockingCollection<string>();
            pending = "";
            var q = queue;
            worker = new Thread(() => Work(q)) { IsBackground = true, Name = "OAP queue worker" };
            worker.Start();
        }

        /// <summary>
        /// Does not wait for the thread, because Stop can be reached from a message handler.
        /// </summary>
        public void Stop()
        {
            queue.CompleteAdding();
        }

        private void Work(BlockingCollection<string> q)
        {
            foreach (var text in q.GetConsumingEnumerable())
            {
                List<string> elements;
                try
                {
                    elements = OAPHelperMethods.CombineManyElements(pending + text);
                    pending = "";
                }
                catch (XmlException)
                {
                    // The rest of the message is still on the way.
                    pending += text;
                    continue;
                }
                foreach (var element in elements)
                {
                    IOAPXMLPackage package;
                    try
                    {
                        package = Parse(element);
                    }
                    catch (Exception ex)
                    {
                        OnError?.Invoke(this, new OAPExceptionEventArgs(ex, "Message not understood"));
                        continue;
                    }
                    OnMessageReceived?.Invoke(this, package);
                }
            }
        }

        /// <summary>
        /// Reads one OAP-request or OAP-response element.
        /// </summary>
        public IOAPXMLPackage Parse(string xml)
        {
            var root = XElement.Parse(xml);
            var data = root.Element("Data");
            if (((int?)root.Attribute("encryption") ?? 0) > 0 && data != null)
            {
                var plain = Encoding.GetString(Encryption.Decrypt(Convert.FromBase64String(data.Value)));
                data.ReplaceWith(XElement.Parse("<Data>" + plain + "</Data>").Elements());
            }

            IOAPXMLPackage package;
            if (root.Name.LocalName == "OAP-request")
            {
                var request = (OAPRequest)requestSerializer.Deserialize(root.CreateReader());
                request.Header = ReadHeader(root);
                ReadServiceBody(root, request.Body);
                request.Action = ActionOf(request.Body);
                package = request;
            }
            else if (root.Name.LocalName == "OAP-response")
            {
                var response = (OAPResponse)responseSerializer.Deserialize(root.CreateReader());
                response.Header = ReadHeader(root);
                ReadServiceBody(root, response.Body);
                response.Action = OAPMessageAction.OAXMLResponseStatus;
                package = response;
            }
            else
            {
                throw new XmlException("Not an OAP message: " + root.Name.LocalName);
            }
            package.Source = OAPMessageSource.Server;
            package.ContentXml = xml;
            return package;
        }

        /// <summary>
        /// The header of a server message names its sender in the From element.
        /// </summary>
        private static OAPHeaderBase ReadHeader(XElement root)
        {
            var header = root.Element("Header");
            if (header == null)
                return null;
            return (OAPHeaderBase)serverHeaderSerializer.Deserialize(header.CreateReader());
        }

        /// <summary>
        /// Service bodies that the service element does not list are read by their element name
        /// through the service functions dictionary.
        /// </summary>
        private static void ReadServiceBody(XElement root, OAPBodyBase body)
        {
            if (body?.OAService == null || body.OAService.MessageBody != null)
                return;
            var service = root.Element("Body")?.Element("service");
            if (service == null)
                return;
            foreach (var element in service.Elements())
            {
                var name = element.Name.LocalName;
                if (serviceFunctions.TryGetValue(name, out Type type) && typeof(OAPServiceBody).IsAssignableFrom(type))
                {
                    body.OAService.MessageBody = (OAPServiceBody)BodySerializer(name, type).Deserialize(element.CreateReader());
                    return;
                }
            }
        }

        private static XmlSerializer BodySerializer(string name, Type type)
        {
            lock (bodySerializers)
            {
                if (!bodySerializers.TryGetValue(name, out XmlSerializer serializer))
                {
                    serializer = new XmlSerializer(type, new XmlRootAttribute(name));
                    bodySerializers.Add(name, serializer);
                }
                return serializer;
            }
        }

        /// <summary>
        /// OA-XML requests are named by their service body, the others by their service.
        /// </summary>
        private static OAPMessageAction ActionOf(OAPBodyBase body)
        {
            if (body == null)
                return OAPMessageAction.Unknown;
            if (body.Service == "OA-XML")
                return body.MessageType;
            return Enum.TryParse(body.Service, out OAPMessageAction action) ? action : OAPMessageAction.Unknown;
        }
    }
}
