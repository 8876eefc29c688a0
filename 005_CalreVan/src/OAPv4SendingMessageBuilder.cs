using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using CalreVan.Encryption;
using CalreVan.Interfaces;
using CalreVan.OAXMLMessages;
using CalreVan.Request;
using CalreVan.Request.Client;
using CalreVan.Response;

namespace CalreVan
{
    /// <summary>
    /// Builds the OAP 4.0 requests and responses of the client. With encryption on, the Header,
    /// Status and Body of a message are encrypted together and sent as the Base64 text of Data.
    /// </summary>
    public class OAPv4SendingMessageBuilder : IOAPSendingMessageBuilder
    {
        private static readonly XmlSerializer requestSerializer = new XmlSerializer(typeof(OAPRequest));
        private static readonly XmlSerializer responseSerializer = new XmlSerializer(typeof(OAPResponse));

        public OAPv4SendingMessageBuilder(ICipherAlgorithm encryption, Encoding encoding, OAPConnectionParameters parameters,
                                          ObservableCollection<OAPSubscriptionItem> subscriptions)
        {
            Encryption = encryption;
            Encoding = encoding ?? new UTF8Encoding(false);
            Parameters = parameters;
            Subscriptions = subscriptions;
        }

        public ICipherAlgorithm Encryption { get; set; }
        public Encoding Encoding { get; set; }
        public OAPConnectionParameters Parameters { get; set; }
        public ObservableCollection<OAPSubscriptionItem> Subscriptions { get; set; }

        public OAPRequest AddClientRequest(int supervisionTime)
        {
            var body = new OAPClientRequestBody("addClient");
            body.SetUpdTime(supervisionTime);
            return Seal(NewRequest(OAPMessageAction.addClient, null, body));
        }

        public OAPRequest RemoveClientRequest()
        {
            return Seal(NewRequest(OAPMessageAction.removeClient, null, new OAPClientRequestBody("removeClient")));
        }

        public OAPRequest AddSupervisionRequest()
        {
            var body = new OAPClientRequestBody("supervision") { MessageType = OAPMessageAction.supervision };
            return Seal(NewRequest(OAPMessageAction.supervision, null, body));
        }

        /// <summary>
        /// Without a body, service names the subscription to start.
        /// </summary>
        public OAPRequest AddStartSimpleServiceRequest(string service, OAPClientRequestHeader header, OAPClientRequestBody body)
        {
            return Seal(NewRequest(OAPMessageAction.subscriptionStart, header, body ?? new OAPClientRequestBody(service, SubscriptionState.Start)));
        }

        public OAPRequest AddStopSimpleServiceRequest(string service, OAPClientRequestHeader header, OAPClientRequestBody body)
        {
            return Seal(NewRequest(OAPMessageAction.subscriptionStop, header, body ?? new OAPClientRequestBody(service, SubscriptionState.Stop)));
        }

        public OAPRequest AskForAvailabilityQuery(OAPClientRequestHeader header)
        {
            return OAXMLRequest(header, new AvailabilityQuery());
        }

        public OAPRequest SendNormalMessage(OAPHeaderBase header, Message message)
        {
            return OAXMLRequest(header, message);
        }

        public OAPRequest SendMessageWithConfirmationRequest(OAPHeaderBase header, MessageWithConfirmationRequest message)
        {
            return OAXMLRequest(header, message);
        }

        public OAPRequest SendInteractiveMessage(OAPHeaderBase header, InteractiveMessage message)
        {
            return OAXMLRequest(header, message);
        }

        public OAPResponse SendAcceptanceResponse(OAPRequest request, int code)
        {
            return Seal(NewResponse(request, OAPResponseStatusResultEnum.Acceptance, code));
        }

        public OAPResponse SendAvailabilityResponse(OAPRequest request, int code)
        {
            return Seal(NewResponse(request, OAPResponseStatusResultEnum.Availability, code));
        }

        public OAPResponse SendDeliveryResponse(OAPRequest request, int code)
        {
            return Seal(NewResponse(request, OAPResponseStatusResultEnum.Delivery, code));
        }

        /// <summary>
        /// The answer is accepted (200) and carries the response body under the service id of
        /// the interactive message it answers.
        /// </summary>
        public OAPResponse SendInteractiveMessageResponse(OAPRequest request, InteractiveMessageResponse message)
        {
            var response = NewResponse(request, OAPResponseStatusResultEnum.Acceptance, 200);
            response.Action = OAPMessageAction.InteractiveMessageResponse;
            response.Header = new OAPClientRequestHeader(Parameters.ClientPort) { CallID = request.Header?.SenderNumber };
            response.Body = new OAPClientRequestBody
            {
                OAService = new OAXMLServiceBase { ServiceId = request.Body?.ServiceId ?? "", MessageBody = message }
            };
            return Seal(response);
        }

        private OAPRequest NewRequest(OAPMessageAction action, OAPHeaderBase header, OAPBodyBase body)
        {
            return new OAPRequest(OAPProtocolVersion.V4)
            {
                Client = Parameters.ClientName,
                Action = action,
                Header = header ?? new OAPClientRequestHeader(Parameters.ClientPort),
                Body = body,
            };
        }

        /// <summary>
        /// An OA-XML request; its service id is the request id, so replies can be matched to it.
        /// </summary>
        private OAPRequest OAXMLRequest(OAPHeaderBase header, OAPServiceBody message)
        {
            var request = NewRequest(message.MessageEnumType, header, new OAPClientRequestBody());
            request.Body.OAService = new OAXMLServiceBase { ServiceId = request.RequestId, MessageBody = message };
            return Seal(request);
        }

        private OAPResponse NewResponse(OAPRequest request, OAPResponseStatusResultEnum type, int code)
        {
            return new OAPResponse
            {
                RequestId = request.RequestId,
                ProtocolVersion = OAPProtocolVersion.V4,
                Provider = Parameters.ClientName,
                Action = OAPMessageAction.OAXMLResponseStatus,
                ResponseStatus = new ResponseStatus { StatusType = (int)type, StatusCode = code },
            };
        }

        private OAPRequest Seal(OAPRequest request)
        {
            if (UseEncryption)
            {
                request.EncryptedData = EncryptContent(requestSerializer, request);
                request.EncryptionAlgorithm = (int)Encryption.EncryptionType;
            }
            return request;
        }

        private OAPResponse Seal(OAPResponse response)
        {
            if (UseEncryption)
            {
                response.EncryptedData = EncryptContent(responseSerializer, response);
                response.EncryptionAlgorithm = (int)Encryption.EncryptionType;
            }
            return response;
        }

        private bool UseEncryption => Encryption != null && Encryption.EncryptionType != OAPEncryptionType.None;

        /// <summary>
        /// Serializes the message while it is still plain and encrypts the elements under its
        /// root.
        /// </summary>
        private string EncryptContent(XmlSerializer serializer, object message)
        {
            var doc = new XDocument();
            using (var writer = doc.CreateWriter())
                serializer.Serialize(writer, message);
            var content = string.Concat(doc.Root.Elements().Select(x => x.ToString(SaveOptions.DisableFormatting)));
            return Convert.ToBase64String(Encryption.Encrypt(Encoding.GetBytes(content)));
        }
    }
}
