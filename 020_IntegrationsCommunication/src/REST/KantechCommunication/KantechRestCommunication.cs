/*
 * Issues Kantech REST calls. Each public operation asks the request builder for a RestRequest and
 * passes it to one of four send helpers. Each helper forwards to the shared RestCommunication and
 * wraps what comes back in a KantechRestResponse. The main constructor must run first: it creates
 * the builder and the client, sets the timeouts and routes XML replies to KantechXmlDeserializer.
 * Most operations take the session key string as their first argument.
 */
using IntegrationsCommunication.REST.KantechCommunication.Components;
using IntegrationsCommunication.REST.KantechCommunication.XmlElements;
using IntegrationsCommunication.REST.Serialization;
using Kantech.SmartLinkSDK;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Serialization;

namespace IntegrationsCommunication.REST.KantechCommunication
{
    public class KantechRestCommunication
    {
        /// <summary>
        /// Turns arguments into RestRequest objects. It is set only by the parameterized
        /// constructor.
        /// </summary>
        private KantechRestRequestBuilder _requestBuilder;
        public KantechBaseRestParam ConnectionParameters { get; set; }
        /// <summary>
        /// True only when the parameterized constructor built the client and builder. The
        /// parameterless constructor leaves it false.
        /// </summary>
        public bool isInitialized { get; set; }

        /// <summary>
        /// Carries every request; all four send helpers go through it.
        /// </summary>
        private RestCommunication communication { get; set; }

        public KantechRestCommunication(KantechBaseRestParam baseParam)
        {
            // The request builder gets its own KantechRestEncrypt instance, created here.
            var encrypt = new KantechRestEncrypt();
            _requestBuilder = new KantechRestRequestBuilder(encrypt);
          
            ConnectionParameters = baseParam;
            communication = new RestCommunication(ConnectionParameters);
            // Timeout is taken in seconds and converted to milliseconds. For example, Timeout 30
            // gives 30000 ms for both the overall and the read/write limit.
            communication.restClient.Timeout = baseParam.Timeout * 1000;
            communication.restClient.ReadWriteTimeout = baseParam.Timeout * 1000;
            KantechXmlDeserializer deserializer = new KantechXmlDeserializer();
            // Removes the client's existing handlers before the next two lines register
            // KantechXmlDeserializer. As a result, application/xml and text/xml replies are the
            // only content types given a deserializer here.
            communication.restClient.ClearHandlers();
            communication.restClient.AddHandler("application/xml", deserializer);
            communication.restClient.AddHandler("text/xml", deserializer);
            isInitialized = true;
        }

        /// <summary>
        /// Sets up no client and no request builder, so isInitialized stays false and every send
        /// helper would hit a null communication.
        /// </summary>
        public KantechRestCommunication()
        {
            isInitialized = false;
        }

        /// <summary>
        /// Used when the reply is a single value type rather than an object, as with the int
        /// returned by AddCard and ModifyCard. It returns null when the underlying call yields
        /// null.
        /// </summary>
        public KantechRestResponse<T> SendToReceiveVariable<T>(RestRequest request)
     where T : struct
        {
            KantechRestResponse<T> result = null;

            // Whatever communication returns is wrapped as is; a null result leaves the method's
            // return value null.
            var partitions = communication.SendToReceiveVariable<T>(request);
            if (partitions != null)
            {
                result = new KantechRestResponse<T>(partitions);
            }
            return result;
        }

        /// <summary>
        /// Same wrapping as Send, but routed through communication.SendDelete; a null underlying
        /// result gives null.
        /// </summary>
        public KantechRestResponse<T> SendDelete<T>(RestRequest request)
where T : class, new()
        {
            KantechRestResponse<T> result = null;

            var partitions = communication.SendDelete<T>(request);
            if (partitions != null)
            {
                result = new KantechRestResponse<T>(partitions);
            }
            return result;
        }

        /// <summary>
        /// The common path for most operations: it returns null when communication.Send yields
        /// null, otherwise a response wrapping that result.
        /// </summary>
        public KantechRestResponse<T> Send<T>(RestRequest request)
     where T : class, new()
        {
            KantechRestResponse<T> result = null;

            var partitions = communication.Send<T>(request);
            if (partitions != null)
            {
                result = new KantechRestResponse<T>(partitions);
            }
            return result;
        }

        /// <summary>
        /// Starts the asynchronous send and then blocks on Result until it completes. Unlike the
        /// other helpers, it returns an empty KantechRestResponse instead of null when no task
        /// comes back.
        /// </summary>
        public KantechRestResponse<T> SendAsync<T>(RestRequest request)
where T : class, new()
        {


            KantechRestResponse<T> result = new KantechRestResponse<T>();
            var partitions = communication.SendAsync<T>(request);
            if (partitions != null)
            {
                // Reading Result waits on the calling thread. Any exception from the task surfaces
                // here wrapped in an AggregateException.
                result = new KantechRestResponse<T>(partitions.Result);
            }
            return result;
        }

        /// <summary>
        /// Builds the login request from ConnectionParameters and the requested SmartLink version.
        /// </summary>
        public KantechRestResponse<KantechXmlOperator> Login(KantechRestSmartlinkVersion version)
        {
            return Send<KantechXmlOperator>(_requestBuilder.GetLoginRequest(ConnectionParameters, version));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> Logout(string sessionKey)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetLogoutRequest(sessionKey));
        }
        public KantechRestResponse<SmartLinkDataTable> GetElementStatus(string sessionkey, string elementId)
        {
            return Send<SmartLinkDataTable>(_requestBuilder.GetElementStatusRequest(sessionkey, elementId));
        }
        /// <summary>
        /// Uses the same request as GetElementStatus but sends it through SendAsync, so the caller
        /// still blocks until the reply arrives.
        /// </summary>
        public KantechRestResponse<SmartLinkDataTable> GetElementStatusAsync(string sessionkey, string elementId)
        {
            return SendAsync<SmartLinkDataTable>(_requestBuilder.GetElementStatusRequest(sessionkey, elementId));
        }
        /// <summary>
        /// Converts the numeric element id to its decimal string, so 42 is sent exactly like the
        /// string overload with "42".
        /// </summary>
        public KantechRestResponse<SmartLinkDataTable> GetElementStatus(string sessionkey, int elementId)
        {
            return Send<SmartLinkDataTable>(_requestBuilder.GetElementStatusRequest(sessionkey, elementId.ToString()));
        }
        public KantechRestResponse<List<LightComponentOfAlarmSystem>> GetPartitions(string sessionKey)
        {
            return Send<List<LightComponentOfAlarmSystem>>(_requestBuilder.GetLightComponentElementsList(sessionKey, KantechComponentTypes.ALARMSYSTEM));
        }
        /// <summary>
        /// A controllerId of 0 means no controller filter. For example, GetDoors(key) lists every
        /// door, while GetDoors(key, 3) asks the builder for doors of controller 3.
        /// </summary>
        public KantechRestResponse<List<LightComponentOfDoor>> GetDoors(string sessionKey, int controllerId = 0)
        {
            KantechRestResponse<List<LightComponentOfDoor>> response = null;
            if (controllerId != 0)
            {
                response = Send<List<LightComponentOfDoor>>(_requestBuilder.GetLightComponentElementsList(sessionKey, KantechComponentTypes.DOOR, controllerId));

            }
            else
            {
                response = Send<List<LightComponentOfDoor>>(_requestBuilder.GetLightComponentElementsList(sessionKey, KantechComponentTypes.DOOR));

            }

            return response;
        }
        public KantechRestResponse<DoorOutputs> GetOutputsPerDoor(string sessionKey, int doorId)
        {
            return Send<DoorOutputs>(_requestBuilder.GetOutputsPerDoorsRequest(sessionKey, doorId));
        }
        /// <summary>
        /// Builds the filter dictionary that the builder turns into request parameters. For
        /// example, include true and controllerId 5 gives includeUndefined "1" and ownerId "5".
        /// </summary>
        public KantechRestResponse<SmartLinkDataTable> GetRelays(string sessionKey, Boolean include, int controllerId)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("ComponentType", KantechComponentTypes.RELAY.ToString());
            // The boolean is sent as "1" or "0", not as true or false.
            d.Add("includeUndefined", include ? "1" : "0");
            d.Add("ownerId", controllerId.ToString());
            return Send<SmartLinkDataTable>(_requestBuilder.GetSmartlinkDatatableElementsList(sessionKey, KantechComponentTypes.RELAY, d));
        }
        public KantechRestResponse<SmartLinkDataTable> GetInputs(string sessionKey, Boolean include, int controllerId)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("ComponentType", KantechComponentTypes.INPUT.ToString());
            d.Add("includeUndefined", include ? "1" : "0");
            d.Add("ownerId", controllerId.ToString());
            return Send<SmartLinkDataTable>(_requestBuilder.GetSmartlinkDatatableElementsList(sessionKey, KantechComponentTypes.INPUT, d));
        }
        public KantechRestResponse<List<LightComponentOfController>> GetControllers(string sessionKey)
        {
            return Send<List<LightComponentOfController>>(_requestBuilder.GetLightComponentElementsList(sessionKey, KantechComponentTypes.CONTROLLER));
        }

        /// <summary>
        /// Uses the same filter shape as GetRelays, but with ownerId fixed at "0" and a
        /// SmartLinkDataTable result instead of the light component list from the other overload.
        /// </summary>
        public KantechRestResponse<SmartLinkDataTable> GetControllers(string sessionKey, Boolean include)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("ComponentType", KantechComponentTypes.CONTROLLER.ToString());
            d.Add("includeUndefined", include ? "1" : "0");
            d.Add("ownerId", "0");
            return Send<SmartLinkDataTable>(_requestBuilder.GetSmartlinkDatatableElementsList(sessionKey, KantechComponentTypes.CONTROLLER, d));
        }

        /// <summary>
        /// Uses the same controller rule as GetDoors: 0 omits the controller id from the request.
        /// </summary>
        public KantechRestResponse<List<LightComponentOfOutput>> GetOutputs(string sessionKey, int controllerId = 0)
        {
            KantechRestResponse<List<LightComponentOfOutput>> response = null;
            if (controllerId != 0)
            {
                response = Send<List<LightComponentOfOutput>>(_requestBuilder.GetLightComponentElementsList(sessionKey, KantechComponentTypes.OUTPUT, controllerId));

            }
            else
            {
                response = Send<List<LightComponentOfOutput>>(_requestBuilder.GetLightComponentElementsList(sessionKey, KantechComponentTypes.OUTPUT));
            }
            return response;
        }
        /// <summary>
        /// Returns a SmartLinkDataTable rather than the typed list that GetPartitions returns for
        /// the same component type.
        /// </summary>
        public KantechRestResponse<SmartLinkDataTable> GetAlarmSystemsByDataTable(string sessionKey)
        {
            return Send<SmartLinkDataTable>(_requestBuilder.GetSmartlinkDatatableElementsList(sessionKey, KantechComponentTypes.ALARMSYSTEM));
        }
        public KantechRestResponse<SmartLinkDataTable> GetPanelsByDataTable(string sessionKey)
        {
            return Send<SmartLinkDataTable>(_requestBuilder.GetSmartlinkDatatableElementsList(sessionKey, KantechComponentTypes.PANEL));
        }


        public KantechRestResponse<SmartLinkDataTable> GetApplications(string sessionKey)
        {
            return Send<SmartLinkDataTable>(_requestBuilder.GetSmartlinkDatatableElementsList(sessionKey, KantechComponentTypes.NTM));
        }
        public KantechRestResponse<SmartLinkDataTable> GetEvents(string sessionKey)
        {
            return Send<SmartLinkDataTable>(_requestBuilder.GetEvents(sessionKey));
        }
        public KantechRestResponse<SmartLinkDataTable> GetGraphicState(string sessionKey, string gId)
        {
            return Send<SmartLinkDataTable>(_requestBuilder.GetEvents(sessionKey));
        }
        public KantechRestResponse<SmartLinkDataTable> GetCards(string sessionKey)
        {
            return Send<SmartLinkDataTable>(_requestBuilder.GetSmartlinkDatatableElementsList(sessionKey, KantechComponentTypes.CARD));
        }

        /// <summary>
        /// Takes no session key, so it can be called before Login.
        /// </summary>
        public KantechRestResponse<SmartLinkDataRow> IsSmartServiceConnected()
        {
            return Send<SmartLinkDataRow>(_requestBuilder.IsSmartServiceConnected());
        }



        public KantechRestResponse<SmartLinkDataTable> GetCardAccessGroups(string sessionKey)
        {
            return Send<SmartLinkDataTable>(_requestBuilder.GetSmartlinkDatatableElementsList(sessionKey, KantechComponentTypes.CARDACCESSGROUP));
        }
        public KantechRestResponse<SmartLinkDataTable> GetCardTypes(string sessionKey)
        {
            return Send<SmartLinkDataTable>(_requestBuilder.GetSmartlinkDatatableElementsList(sessionKey, KantechComponentTypes.CARDTYPE));
        }
        /// <summary>
        /// Goes through SendAsync and so blocks the caller. It never returns null, but the response
        /// may be empty.
        /// </summary>
        public KantechRestResponse<Door> GetDoorByNb(string sessionKey, int nb)
        {
            return SendAsync<Door>(_requestBuilder.GetDoorByNbRequest(sessionKey, nb));
        }
        public KantechRestResponse<Controller> GetControllerByNb(string sessionKey, int nb)
        {
            return SendAsync<Controller>(_requestBuilder.GetControllerByNbRequest(sessionKey, nb));
        }


        /// <summary>
        /// Times the card request and writes "CARD" followed by the elapsed milliseconds to the
        /// console. The timing covers the whole blocking SendAsync call. The stopwatch is read
        /// before it is stopped, so the printed value is the time up to the write.
        /// </summary>
        public KantechRestResponse<Card> GetCardById(string sessionKey, int id, int lastAccess = 0, int shortReturn = 0)
        {
            var s = new Stopwatch();
            s.Start();
            var response = SendAsync<Card>(_requestBuilder.GetCardByIdRequest(sessionKey, id, lastAccess, shortReturn));
            Console.WriteLine("CARD " + s.ElapsedMilliseconds);
            s.Stop();
            return response;
        }
        public KantechRestResponse<KantechXmlFriendlyErrorCodeText> GetFriendlyErrorText(string sessionKey, int codeNb, int languageCode = 0)
        {
            return Send<KantechXmlFriendlyErrorCodeText>(_requestBuilder.GetFriendlyErrorTextRequest(sessionKey, codeNb, languageCode));
        }
        public KantechRestResponse<Card> GetCardBycardNb(string sessionKey, string number, int lastAccess = 0, int shortReturn = 0)
        {
            return Send<Card>(_requestBuilder.GetCardByCardNumberRequest(sessionKey, number, lastAccess, shortReturn));
        }
        /// <summary>
        /// An ownerNb of 0 is passed to the builder as is; no separate branch handles it here.
        /// </summary>
        public KantechRestResponse<List<LightComponentOfDoor>> GetOwnerDoors(string sessionKey, int ownerNb = 0)
        {
            return SendAsync<List<LightComponentOfDoor>>(_requestBuilder.GetOwnerDoorsRequest(sessionKey, ownerNb));
        }
        /// <summary>
        /// Uses the same ComponentType, includeUndefined and ownerId dictionary as GetRelays, but
        /// for doors and through the builder's extended owner-doors request. A controllerId of 0 is
        /// sent as ownerId "0".
        /// </summary>
        public KantechRestResponse<SmartLinkDataTable> GetDoorsExt(string sessionKey, Boolean include, int controllerId = 0)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("ComponentType", KantechComponentTypes.DOOR.ToString());
            d.Add("includeUndefined", include ? "1" : "0");
            d.Add("ownerId", controllerId.ToString());
            return Send<SmartLinkDataTable>(_requestBuilder.GetOwnerDoorsWithExt(sessionKey, d));
        }
        /// <summary>
        /// The returned CustomComandResult carries the picture as Base64 text, which its
        /// ImageBufferData property decodes.
        /// </summary>
        public KantechRestResponse<CustomComandResult> GetCardPictureByCardId(string sessionKey, int id, int pictureVersion = 0)
        {
            return SendAsync<CustomComandResult>(_requestBuilder.GetCardPictureByCardIdRequest(sessionKey, id, pictureVersion));
        }
        public KantechRestResponse<CardRelatedInfo> GetCardRelatedInfo(string sessionKey, int id)
        {
            return Send<CardRelatedInfo>(_requestBuilder.GetRelatedCardRequest(sessionKey, id));
        }



        public KantechRestResponse<KantechRestServiceCommandResult> LockDoor(string sessionKey, int id)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetLockDoorRequest(sessionKey, id));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> UnlockDoor(string sessionKey, int id)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetUnlockDoorRequest(sessionKey, id));
        }
        /// <summary>
        /// The delay is passed unchanged to the builder; this class gives it no unit or range.
        /// </summary>
        public KantechRestResponse<KantechRestServiceCommandResult> UnlocTempkDoor(string sessionKey, int id, int delay)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetUnlockTempDoorRequest(sessionKey, id, delay));
        }
        /// <summary>
        /// exitReader defaults to false, so a call without it leaves the choice between readers to
        /// the builder's default handling.
        /// </summary>
        public KantechRestResponse<KantechRestServiceCommandResult> DisableDoorReader(string sessionKey, int id, bool exitReader = false)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetDisableDoorRequest(sessionKey, id, exitReader));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> EnableDoorReader(string sessionKey, int id, bool exitReader = false)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetEnableDoorRequest(sessionKey, id, exitReader));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> ReturnScheduleDoor(string sessionKey, int id)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetReturnScheduleDoorRequest(sessionKey, id));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> ShuntInput(string sessionKey, int id)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetShuntInputRequest(sessionKey, id));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> ShuntNormalInput(string sessionKey, int id)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetShuntNormalInputRequest(sessionKey, id));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> UnshuntInput(string sessionKey, int id)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetUnshuntInputRequest(sessionKey, id));
        }
        /// <summary>
        /// Passes the raw picture bytes, type and file name to the builder, and reads the reply as
        /// a KantechRestServiceCommandResultInfo rather than the plain command result.
        /// </summary>
        public KantechRestResponse<KantechRestServiceCommandResultInfo> AddOrUpdatePicture(string sessionKey, int id, byte[] array, string type, string fileName)
        {
            return Send<KantechRestServiceCommandResultInfo>(_requestBuilder.AddOrUpdatePicture(sessionKey, id, array, type, fileName));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> ArmAlarmSystem(string sessionKey, int id)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetArmAlarmSystemRequest(sessionKey, id));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> DisarmAlarmSystem(string sessionKey, int id)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetDisarmAlarmSystemRequest(sessionKey, id));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> ArmDoor(string sessionKey, int id, bool exitReader = false)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetArmDoorRequest(sessionKey, id, exitReader));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> DisarmDoor(string sessionKey, int id, bool ExitReader = false)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetDisarmDoorRequest(sessionKey, id, ExitReader));
        }

        public KantechRestResponse<KantechRestServiceCommandResult> TurnOnRelay(string sessionKey, int id)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetTurnOnRelayRequest(sessionKey, id));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> TurnOnTemprelay(string sessionKey, int id, int delay)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetTurnOnTempRelayRequest(sessionKey, id, delay));
        }
        public KantechRestResponse<KantechRestServiceCommandResult> TurnOffRelay(string sessionKey, int id)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetTurnOffRelayRequest(sessionKey, id));
        }
        /// <summary>
        /// Sent through SendDelete, whereas DeleteCardByCardNb uses the general Send helper.
        /// </summary>
        public KantechRestResponse<KantechRestServiceCommandResult> DeleteCardById(string sessionKey, int id)
        {
            return SendDelete<KantechRestServiceCommandResult>(_requestBuilder.GetDeleteCardByIdRequest(sessionKey, id));
        }

        public KantechRestResponse<KantechRestServiceCommandResult> DeleteCardByCardNb(string sessionKey, string nb)
        {
            return Send<KantechRestServiceCommandResult>(_requestBuilder.GetDeleteCardByCardNbRequest(sessionKey, nb));
        }
        /// <summary>
        /// The reply is read as a single int through SendToReceiveVariable, so the response wraps a
        /// value type rather than an object.
        /// </summary>
        public KantechRestResponse<int> ModifyCard(string sessionKey, Card card)
        {
            return SendToReceiveVariable<int>(_requestBuilder.ModifyCardByIdRequest(sessionKey, card));
        }
        /// <summary>
        /// Reads the reply the same way as ModifyCard: a single int wrapped through
        /// SendToReceiveVariable.
        /// </summary>
        public KantechRestResponse<int> AddCard(string sessionKey, Card card)
        {
            return SendToReceiveVariable<int>(_requestBuilder.AddCardRequest(sessionKey, card));
        }
    }
}
