/*
 * Buffers raw chunks received over SSH and turns them into message objects on a background thread.
 * AddData puts byte arrays into a BlockingCollection, which keeps them in arrival order. The
 * worker thread started by Start loops while SSHMessageWorkerOk is true; on each pass it takes one
 * chunk, decodes it with DeserializeMessage and raises MessageReceived for the result.
 * DeserializeMessage itself raises MessageReceived for all but the last element of a chunk, so
 * every parsed element reaches subscribers in document order. StopTemporary and Stop only clear
 * the flag, so the loop ends after the pass in progress.
 */
using Ascom.Communication;
using Ascom.EventArgs;
using Ascom.Logger;
using Ascom.Xmls;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace Ascom.Ascom
{
    public class AscomQueueWorker
    {
        /// <summary>
        /// Filled by AddData from the SSH event thread and drained by the worker thread;
        /// BlockingCollection allows both at once.
        /// </summary>
        protected BlockingCollection<byte[]> messageCollection;
        /// <summary>
        /// Used to turn chunks without control bytes into text for UnexpectedMessage; falls back to
        /// Encoding.Default when the constructor gets no encoding.
        /// </summary>
        private Encoding EncodingSettings;
        [NonSerialized]
        protected Thread SSHMessagesWorker;
        /// <summary>
        /// The loop condition, read by the worker thread and written by Start, StopTemporary and
        /// Stop.
        /// </summary>
        [NonSerialized]
        protected bool SSHMessageWorkerOk;
        /// <summary>
        /// Shared by all instances; DeserializeXmlElement replaces it with a serializer for the
        /// requested type on every call.
        /// </summary>
        [NonSerialized]
        static XmlSerializer Serializer;

        /// <summary>
        /// Creates the queue and the thread but does not start the thread. As a background thread
        /// it does not keep the process alive on exit.
        /// </summary>
        public AscomQueueWorker(Encoding en = null)
        {
            messageCollection = new BlockingCollection<byte[]>();
            SSHMessagesWorker = new Thread(PullMessageFromQueue);
            SSHMessagesWorker.IsBackground = true;

            if (en == null)
                EncodingSettings = Encoding.Default;
            else
                EncodingSettings = en;
        }

        /// <summary>
        /// A Thread object can be started only once, so the worker can be started once per
        /// instance. The flag is set before starting so that the loop's first check sees true.
        /// </summary>
        public void Start()
        {
            if (EncodingSettings == null)
                EncodingSettings = Encoding.Default;
            SSHMessageWorkerOk = true;
            SSHMessagesWorker.Start();

        }

        public void StopTemporary()
        {
            SSHMessageWorkerOk = false;
        }

        /// <summary>
        /// Clears the loop flag without joining the thread, so the thread may still finish its
        /// current pass after Stop returns. The reference is dropped only while the thread is still
        /// alive.
        /// </summary>
        public void Stop()
        {
            SSHMessageWorkerOk = false;
            if (SSHMessagesWorker != null && SSHMessagesWorker.IsAlive)
                SSHMessagesWorker = null;
        }

        /// <summary>
        /// Добавляет данные в коллекцию сообщений
        /// </summary>
        /// <param name="xmlData">Параметры сообщения</param>
        public void AddData(byte[] xmlData)
        {
            // Recreates the collection if it is null. Any exception from Add is logged, and the
            // chunk is then dropped.
            try
            {
                if (messageCollection == null)
                {
                    messageCollection = new BlockingCollection<byte[]>();
                }

                messageCollection.Add(xmlData);
                Console.WriteLine("Received message " + xmlData?.ToString());
            }
            catch(Exception ex)
            {
                AscomLogger.Instance.Error($"AscomNISMServer AddData: ", ex);
            }
        }

        protected void PullMessageFromQueue()
        {
            try
            {
                // TryTake returns at once with false when the queue is empty, so such a pass
                // yields null and the loop goes straight back to checking the flag. An exception,
                // including one thrown by a MessageReceived handler, ends the loop and with it the
                // thread.
                while (SSHMessageWorkerOk)
                {
                    ISSHMessage msg = TakeDataFromQueue();
                    if(msg != null)
                        SendMessageResive(msg);
                }
            }
            catch(Exception e)
            {
                AscomLogger.Instance.Error($"AscomNISMServer PullMessageFromQueue: ", e);
            }
        }

        /// <summary>
        /// Вывод сообщения из очереди
        /// </summary>
        /// <returns>Возвращает сообщение</returns>
        public ISSHMessage TakeDataFromQueue()
        {
            // Returns null when the queue is empty, when the item is null, or when decoding
            // throws. In the last case the error is logged here after DeserializeMessage has
            // logged it too.
            ISSHMessage msg = null;
            try
            {
                byte[] MessageFromQueue = null;

                if (messageCollection.TryTake(out MessageFromQueue))
                {
                    Console.WriteLine("Taked item " + MessageFromQueue);
                    if (MessageFromQueue != null)
                        DeserializeMessage(MessageFromQueue, out msg);
                }
            }
            catch (Exception ex)
            {
                AscomLogger.Instance.Error($"AscomNISMServer TakeDataFromQueue " , ex);
            }
            return msg;
        }

        /// <summary>
        /// Custom Received Messege EventHandler
        /// </summary>
        public event EventHandler<MessageEventArgs> MessageReceived;

        /// <summary>
        /// Handlers run on the calling thread, which is the worker thread both in the loop and
        /// inside DeserializeMessage.
        /// </summary>
        protected void SendMessageResive(ISSHMessage xmlString)
        {
            MessageReceived?.Invoke(this, new MessageEventArgs(xmlString));
        }

        /// <summary>
        /// Data with control bytes becomes a raw SSHMessage and returns true. Otherwise the result
        /// is always false, even for parsed XML. When one chunk holds several elements, the earlier
        /// ones are raised through MessageReceived and the last parsed one is kept in msg.
        /// </summary>
        public bool DeserializeMessage(byte[] xmlData, out ISSHMessage msg)
        {
            try
            {
                bool isXmlReceived = false;
                bool elementParsed = false;

                // Any of the four control bytes anywhere in the chunk sends the whole chunk,
                // unparsed, as an SSHMessage, and XML parsing is skipped.
                if (SSHMessage.ContainsControlCharacters(xmlData))
                {
                    msg = new SSHMessage(xmlData);
                    return true;
                }
                else
                {
                    // This is the result when the chunk holds no element: the whole chunk decoded
                    // as text. Because msg is an out parameter, this value is already in the
                    // caller's variable if parsing throws later.
                    msg = new UnexpectedMessage(EncodingSettings.GetString(xmlData));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Fragment level lets one chunk contain several top-level elements, or text
                    // between them, without raising an error.
                    settings.ConformanceLevel = ConformanceLevel.Fragment;

                    using (MemoryStream strm = new MemoryStream(xmlData))
                    using (XmlReader reader = XmlReader.Create(strm, settings))
                        while (!reader.EOF)
                        {
                            // Name is captured before ReadFrom because ReadFrom moves the reader
                            // past the element, after which Name would belong to the next node.
                            var msgType = reader.Name;
                            // ReadFrom consumes the whole element and leaves the reader on the
                            // next node; Read is used only for nodes that are not elements.
                            if (reader.NodeType == XmlNodeType.Element && XNode.ReadFrom(reader) is XElement element)
                            {
                                // Example: a chunk holding <Call .../><CallCancel .../>. The Call
                                // element sets msg to an AscomCallMessage and raises nothing. At
                                // CallCancel, elementParsed is true, so the Call message is raised
                                // first; msg then becomes the AscomCallCancelMessage, which the
                                // caller receives.
                                if (elementParsed)
                                    SendMessageResive(msg);
                                elementParsed = true;
                                // Each case string must equal the XmlRoot of the type it
                                // deserializes. An element with any other name replaces msg with
                                // an UnexpectedMessage holding the whole chunk, not just that
                                // element.
                                switch (msgType)
                                {
                                    case "Call":
                                        msg = DeserializeXmlElement<AscomCallMessage>(element);
                                        break;
                                    case "CallCancel":
                                        msg = DeserializeXmlElement<AscomCallCancelMessage>(element);
                                        break;
                                    case "NursePresent":
                                        msg = DeserializeXmlElement<AscomNursePresent>(element);
                                        break;
                                    case "NursePresentCancel":
                                        msg = DeserializeXmlElement<AscomNursePresentCancel>(element);
                                        break;
                                    case "RemoteCancel":
                                        msg = DeserializeXmlElement<AscomRemoteCancel>(element);
                                        break;
                                    case "IM":
                                        msg = DeserializeXmlElement<AscomInteractiveMessage>(element);
                                        break;
                                    case "IMResponse":
                                        msg = DeserializeXmlElement<AscomInteractiveMessageResponse>(element);
                                        break;
                                    case "Card":
                                        msg = DeserializeXmlElement<AscomCard>(element);
                                        break;
                                    default:
                                        msg = new UnexpectedMessage(EncodingSettings.GetString(xmlData));
                                        break;
                                }
                            }
                            else
                                reader.Read();

                        }
                }

                return isXmlReceived;

            }
            catch (Exception e)
            {
                AscomLogger.Instance.Error($"AscomNISMServer Deserialize: ", e);
                // After logging, the exception goes on to the caller; TakeDataFromQueue catches
                // it.
                throw e;
            }
        }

        /// <summary>
        /// Builds a new XmlSerializer for T on each call and stores it in the shared static field.
        /// It then deserializes the element's own text and keeps that text in XmlData, which the
        /// serializer ignores.
        /// </summary>
        private static IAscomNisMessage DeserializeXmlElement<T>(XElement element)
            where T : AscomMessageBase
        {
            IAscomNisMessage msgRes;
            Serializer = new XmlSerializer(typeof(T));

            string strXml = element.ToString();
            using (TextReader reader = new StringReader(strXml))
            {
                msgRes = (IAscomNisMessage)(T)Serializer.Deserialize(reader);
                msgRes.XmlData = strXml;
            }

            return msgRes;
        }
    }
}
