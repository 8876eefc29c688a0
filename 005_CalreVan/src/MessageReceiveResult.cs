/*
 * Pairs one message received from the server with the outgoing request item it answers, and
 * derives the error state, the actions and the subscription details from the two. IsResponse,
 * Source and ActionFromServer read MessageFromServer. ActionToServer, IsSubscriptionAction and
 * SubscriptionName read SendingItem. HasError is recomputed on each read and usually overwrites
 * ErrorText, so the last read decides the text a caller sees.
 */
using CalreVan.Common;
using CalreVan.Request.Client;
using CalreVan.Response;
using System.ComponentModel;

namespace CalreVan
{
    public class MessageReceiveResult
    {
        bool hasError = false;
        public MessageReceiveResult()
        {
            // Running the setter here also sets ErrorText to "Error", and that text stays until a
            // HasError read replaces it.
            HasError = false;
        }
        public Interfaces.IOAPXMLPackage MessageFromServer { get; set; }
        public bool IsResponse
        {
            get
            {
                return (MessageFromServer != null && MessageFromServer is OAPResponse) ? true : false;
            }
        }
        public int actualCount { get; set; }
        /// <summary>
        /// The attribute is only metadata and does not initialise the property, so SenderNumber
        /// starts as null.
        /// </summary>
        [DefaultValue("0")]
        public string SenderNumber { get; set; }
        public OAPMessageSource Source
        {
            get
            {
               // This throws if MessageFromServer is null.
               return MessageFromServer.Source;
            }
        }
        /// <summary>
        /// Like Source, this needs MessageFromServer to be set first.
        /// </summary>
        public OAPMessageAction ActionFromServer
        {
            get
            {
                return MessageFromServer.Action;
            }
        }
        /// <summary>
        /// Falls back to Unknown when there is no request or request data, so unlike
        /// ActionFromServer it can be read at any time.
        /// </summary>
        public OAPMessageAction ActionToServer
        {
            get
            {
                if (SendingItem != null && SendingItem.Data != null)
                {
                    return SendingItem.Data.Action;
                }
                return OAPMessageAction.Unknown;
            }
        }
        public string ErrorText { get; set; }
        public bool HasError
        {
            get
            {
                // A server-originated message that is not a response takes its error state from
                // the matching request if there is one, and counts as no error when there is none.
                if (!IsResponse && MessageFromServer != null && Source == OAPMessageSource.Server)
                {
                    if (SendingItem != null)
                    {
                        hasError = SendingItem.IsError;
                        ErrorText = SendingItem.ErrorText;
                    }
                    else
                    {
                        return false;
                    }                    
                }
                
                // Every other message without a request item, including a null MessageFromServer,
                // is reported as an error with generic text.
                if (SendingItem == null)
                {
                    hasError = true;
                    ErrorText = "Unknown error";
                    return hasError;
                }

                hasError = SendingItem.IsError;
                ErrorText = SendingItem.ErrorText;

                return hasError;
            }
            set
            {
                hasError = value;
                ErrorText = "Error";
            }
        }
        public SendingRequestItem SendingItem { get; set; }       
        public bool IsSubscriptionAction
        {
            get
            {
                return ActionToServer == OAPMessageAction.subscriptionStart || ActionToServer == OAPMessageAction.subscriptionStop;
            }
        }
        public string SubscriptionName
        {
            get
            {
                // Gives an empty string unless the request was a subscription start or stop whose
                // body is an OAPClientRequestBody.
                if (IsSubscriptionAction && SendingItem != null && SendingItem.Data != null && SendingItem.Data.Body != null && SendingItem.Data.Body is OAPClientRequestBody)
                {
                    return ((OAPClientRequestBody)SendingItem.Data.Body).SubscriptionName;
                }
                return "";
            }
        }
        public override string ToString()
        {
            if (SendingItem == null)
            {
                // With no request, the result is just the count, for example "3". Otherwise it is
                // the request text followed by " 3".
                return actualCount.ToString() ?? "";
            }
            return SendingItem.ToString() + " " + actualCount.ToString();
        }
    }
}
