using System.Xml.Serialization;

namespace CalreVan
{
    /// <summary>
    /// Kind of an OAP message: the service of a request body, or for OA-XML the element of the
    /// service body. The XmlEnum names are the element names that OAXMLServiceBase chooses by.
    /// </summary>
    public enum OAPMessageAction
    {
        Unknown = 0,

        addClient,
        removeClient,
        supervision,
        subscriptionStart,
        subscriptionStop,

        [XmlEnum("Message")] Message,
        [XmlEnum("Message_with_Confirmation_Request")] Message_With_Confirmation_Request,
        [XmlEnum("Message_Confirmation_Response")] MessageConfirmationResponse,
        [XmlEnum("Interactive_Message")] Interactive_Message,
        [XmlEnum("Interactive_Message_Response")] InteractiveMessageResponse,
        OAXMLAlarm,
        OAXMLAvailabilityActivation,
        [XmlEnum("Availability_Query")] OAXMLAvailabilityQuery,
        [XmlEnum("Availability_Response")] OAXMLAvailabilityResponse,
        [XmlEnum("Availability_Status")] OAXMLAvailabilityStatus,
        [XmlEnum("Delivery_Status")] OAXMLDeliveryStatus,
        OAXMLEraseMessage,
        OAXMLInputActivity,
        OAXMLLocationData,
        OAXMLLocationRequest,
        [XmlEnum("Location_Response")] OAXMLLocationResponse,
        OAXMLOutputActivity,
        OAXMLResponseStatus,
        [XmlEnum("Status_Log")] OAXMLStatusLog,
        OAXMLUserData,

        CLIENT_LOGON_ERROR,

        // Names used by the NIS server for the same kinds.
        [XmlIgnore] message = Message,
        [XmlIgnore] MESSAGE = Message,
        [XmlIgnore] messageWithConfirmationRequest = Message_With_Confirmation_Request,
        [XmlIgnore] MESSAGE_WITH_CNF_REQ = Message_With_Confirmation_Request,
        [XmlIgnore] messageConfirmationResponse = MessageConfirmationResponse,
        [XmlIgnore] MESSAGE_WITH_CNF_REQ_RESULT = MessageConfirmationResponse,
        [XmlIgnore] interactiveMessage = Interactive_Message,
        [XmlIgnore] INTERACTIVE_MESSAGE = Interactive_Message,
        [XmlIgnore] interactiveMessageResponse = InteractiveMessageResponse,
        [XmlIgnore] INTERACTIVE_MESSAGE_RESULT = InteractiveMessageResponse,
        [XmlIgnore] ALARM = OAXMLAlarm,
        [XmlIgnore] ALARM_RESULT = OAXMLUserData,
        [XmlIgnore] AVAILABILITY_QUERY = OAXMLAvailabilityQuery,
        [XmlIgnore] AVAILABILITY_QUERY_RESULT = OAXMLAvailabilityResponse,
        [XmlIgnore] AVAILABILITY_RESULT = OAXMLAvailabilityStatus,
        [XmlIgnore] DELIVERY_STATUS = OAXMLDeliveryStatus,
        [XmlIgnore] ERASE_MESSAGE_RESULT = OAXMLEraseMessage,
        [XmlIgnore] LOCATION_DATA = OAXMLLocationData,
        [XmlIgnore] LOCATION_RESULT = OAXMLLocationResponse,
        [XmlIgnore] LOG_STATUS = OAXMLStatusLog,
        [XmlIgnore] RESPONSE_STATUS = OAXMLResponseStatus,
        [XmlIgnore] SUBSCRIPTION_START_RESULT = subscriptionStart,
        [XmlIgnore] SUBSCRIPTION_STOP_RESULT = subscriptionStop,
        [XmlIgnore] CLIENT_REGISTRATION_ERROR = addClient,
        [XmlIgnore] CLIENT_POLLING_ERROR = supervision,
    }

    /// <summary>
    /// Connection state of the client.
    /// </summary>
    public enum OAPClientState
    {
        Disconnected = 0,
        Connecting,
        Connected,
        Disconnecting,

        DISCONNECTED = Disconnected,
    }

    /// <summary>
    /// Why the connection to the Unite server failed or ended.
    /// </summary>
    public enum OapConnectionResult
    {
        ConnectionError,
        ConnectionLost,
        LogOnError,
        RegistrationError,
    }

    /// <summary>
    /// Protocol version of the Unite OAP interface. V_1_16 comes first: it is the default of a
    /// new server in the client.
    /// </summary>
    public enum OAPProtocolVersion
    {
        V_1_16 = 0,
        V4,
        V4_5,
        NoOAPInterface,
        Unknown,
    }

    /// <summary>
    /// Where a message came from; messages read from the socket come from the server.
    /// </summary>
    public enum OAPMessageSource
    {
        Unknown = 0,
        Server,
    }
}
