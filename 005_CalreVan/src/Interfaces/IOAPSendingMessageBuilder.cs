using CalreVan.OAXMLMessages;
using CalreVan.Request;
using CalreVan.Request.Client;
using CalreVan.Response;

namespace CalreVan.Interfaces
{
    /// <summary>
    /// Builds the requests and responses that the client sends to the Unite server.
    /// </summary>
    public interface IOAPSendingMessageBuilder
    {
        OAPRequest AddClientRequest(int supervisionTime);
        OAPRequest RemoveClientRequest();
        OAPRequest AddSupervisionRequest();
        OAPRequest AddStartSimpleServiceRequest(string service, OAPClientRequestHeader header, OAPClientRequestBody body);
        OAPRequest AddStopSimpleServiceRequest(string service, OAPClientRequestHeader header, OAPClientRequestBody body);
        OAPRequest AskForAvailabilityQuery(OAPClientRequestHeader header);
        OAPRequest SendNormalMessage(OAPHeaderBase header, Message message);
        OAPRequest SendMessageWithConfirmationRequest(OAPHeaderBase header, MessageWithConfirmationRequest message);
        OAPRequest SendInteractiveMessage(OAPHeaderBase header, InteractiveMessage message);
        OAPResponse SendAcceptanceResponse(OAPRequest request, int code);
        OAPResponse SendAvailabilityResponse(OAPRequest request, int code);
        OAPResponse SendDeliveryResponse(OAPRequest request, int code);
        OAPResponse SendInteractiveMessageResponse(OAPRequest request, InteractiveMessageResponse message);
    }
}
