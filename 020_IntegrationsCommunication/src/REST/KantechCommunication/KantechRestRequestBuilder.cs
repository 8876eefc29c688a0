/*
 * Builds RestSharp requests for the Smartlink REST service without sending them. For each
 * operation, a content builder created from the encrypt object produces the resource string, and
 * GetKantechRequest wraps it in a RestRequest. The HTTP verb is chosen from the KantechRestMethods
 * value passed with it. Three list methods build GET requests themselves rather than going through
 * GetKantechRequest. Card add, card modify and picture upload attach a body after the resource and
 * verb are set. Almost every call takes a session key and hands it to the content builder with the
 * element id, number or filter; the caller executes the returned request on a client.
 */
using System;
using System.Collections.Generic;
using System.Web;
using IntegrationsCommunication.REST.KantechCommunication.XmlElements;
using RestSharp;

namespace IntegrationsCommunication.REST.KantechCommunication
{
    public class KantechRestRequestBuilder
    {
        /// <summary>
        /// Created once in the constructor and shared by every method; this class keeps no other
        /// state, so each call returns a new, independent RestRequest.
        /// </summary>
        private KantechRestContentBuilder contentBuilder;

        public KantechRestRequestBuilder(KantechRestEncrypt encrypt)
        {
            this.contentBuilder = new KantechRestContentBuilder(encrypt);
        }

        public RestRequest GetLoginRequest(KantechBaseRestParam baseParam, KantechRestSmartlinkVersion version)
        {
            // The version object goes to the content builder along with the base parameters; LOGIN
            // maps to GET in GetKantechRequest.
            return GetKantechRequest(this.contentBuilder.GetLoginContent(baseParam, version), KantechRestMethods.LOGIN);
        }

        public RestRequest GetLogoutRequest(string sessionKey)
        {
            return GetKantechRequest(this.contentBuilder.GetLogoutContent(sessionKey), KantechRestMethods.LOGOUT);
        }



        public RestRequest GetOutputsPerDoorsRequest(string sessionKey, int doorId)
        {
            return GetKantechRequest(this.contentBuilder.GetAllOutputsByDoorId(sessionKey, doorId), KantechRestMethods.GET_LIST);
        }

        /// <summary>
        /// Built directly as a GET request; only the resource comes from the content builder.
        /// </summary>
        public RestRequest GetEvents(string sessionKey)
        {

            var restRequest = new RestRequest();
            restRequest.Method = Method.GET;
            restRequest.Resource = this.contentBuilder.GetEvents(sessionKey);
            return restRequest;
        }



        /// <summary>
        /// Only the listed types set Resource. Any other value, such as DOOR or OUTPUT, returns a
        /// GET request with no resource path. CONTROLLER, INPUT and RELAY share the extend-list
        /// content and depend on ext, which is passed on unchanged even when it is the default
        /// null.
        /// </summary>
        public RestRequest GetSmartlinkDatatableElementsList(string sessionKey, KantechComponentTypes type,
                                                                                Dictionary<String, String> ext = null)
        {
            var restRequest = new RestRequest();
            restRequest.Method = Method.GET;

            switch (type)
            {
                case KantechComponentTypes.CARD:
                    restRequest.Resource = this.contentBuilder.GetAllCards(sessionKey);
                    break;
                case KantechComponentTypes.CARDACCESSGROUP:
                    restRequest.Resource = this.contentBuilder.GetAllCardAccessGroups(sessionKey);
                    break;
                case KantechComponentTypes.CARDTYPE:
                    restRequest.Resource = this.contentBuilder.GetAllCardTypes(sessionKey);
                    break;
                case KantechComponentTypes.ALARMSYSTEM:
                    restRequest.Resource = this.contentBuilder.GetAllAlarmSystems(sessionKey);
                    break;
                case KantechComponentTypes.NTM:
                    restRequest.Resource = this.contentBuilder.GetAllApplications(sessionKey);
                    break;
                case KantechComponentTypes.PANEL:
                    restRequest.Resource = this.contentBuilder.GetAllPanels(sessionKey);
                    break;
                case KantechComponentTypes.CONTROLLER:
                case KantechComponentTypes.INPUT:
                case KantechComponentTypes.RELAY:
                    restRequest.Resource = this.contentBuilder.GetOwnerElemsFromExtendList(sessionKey, ext);
                    break;
            }

            return restRequest;
        }

        /// <summary>
        /// A controllerId of 0 means no controller filter. For example, (DOOR, 0) uses
        /// GetAllDoorsContent, while (DOOR, 12) uses GetAllDoorsFromControllerContent(sessionKey,
        /// 12).
        /// </summary>
        public RestRequest GetLightComponentElementsList(string sessionKey, KantechComponentTypes type, int controllerId = 0)
        {
            var restRequest = new RestRequest();
            restRequest.Method = Method.GET;

            switch (type)
            {
                // OUTPUT has no unfiltered variant. With controllerId 0 the Resource stays unset.
                case KantechComponentTypes.OUTPUT:
                    if (controllerId != 0)
                    {
                        restRequest.Resource = this.contentBuilder.GetOutputsFromControllerContent(sessionKey, controllerId);
                    }
                    break;
                case KantechComponentTypes.DOOR:
                    if (controllerId == 0)
                    {
                        restRequest.Resource = this.contentBuilder.GetAllDoorsContent(sessionKey);
                    }
                    else
                    {
                        restRequest.Resource = this.contentBuilder.GetAllDoorsFromControllerContent(sessionKey, controllerId);
                    }
                    break;
                case KantechComponentTypes.INPUT:
                    if (controllerId == 0)
                    {
                        restRequest.Resource = this.contentBuilder.GetAllInputsContent(sessionKey);
                    }
                    else
                    {
                        restRequest.Resource = this.contentBuilder.GetAllInputsFromControllerContent(sessionKey, controllerId);
                    }
                    break;
                case KantechComponentTypes.RELAY:
                    if (controllerId == 0)
                    {
                        restRequest.Resource = this.contentBuilder.GetAllRelaysContent(sessionKey);
                    }
                    else
                    {
                        restRequest.Resource = this.contentBuilder.GetAllRelaysFromControllerContent(sessionKey, controllerId);
                    }
                    break;
                // CONTROLLER and ALARMSYSTEM ignore controllerId and always list everything; other
                // types leave Resource unset.
                case KantechComponentTypes.CONTROLLER:
                    restRequest.Resource = this.contentBuilder.GetAllControllersContent(sessionKey);
                    break;
                case KantechComponentTypes.ALARMSYSTEM:
                    restRequest.Resource = this.contentBuilder.GetAllPartitionsContent(sessionKey);
                    break;
            }

            return restRequest;
        }

        /// <summary>
        /// The element is looked up by its number, not its id; ELEM_BY_NB maps to GET.
        /// </summary>
        public RestRequest GetDoorByNbRequest(string sessionKey,  int nb)
        {
            return GetKantechRequest(this.contentBuilder.GetDoorByNbContent(sessionKey,  nb), KantechRestMethods.ELEM_BY_NB);
        }

        public RestRequest GetControllerByNbRequest(string sessionKey, int nb)
        {
            return GetKantechRequest(this.contentBuilder.GetControllerByNbContent(sessionKey, nb), KantechRestMethods.ELEM_BY_NB);
        }

   

        /// <summary>
        /// Unlike most methods here, the id is taken as a string and passed to the content builder
        /// as is.
        /// </summary>
        public RestRequest GetControllerFeaturesRequest(string sessionKey, string id)
        {
            return GetKantechRequest(this.contentBuilder.GetControllerFeaturesContent(sessionKey, id), KantechRestMethods.CONTROLLER_FEATURE);
        }

        public RestRequest GetElementStatusRequest(string sessionKey, string id)
        {
            return GetKantechRequest(this.contentBuilder.GetElementStatusContent(sessionKey, id), KantechRestMethods.ELEMENT_STATUS);
        }

        /// <summary>
        /// languageCode defaults to 0 and is passed through unchanged.
        /// </summary>
        public RestRequest GetFriendlyErrorTextRequest(string sessionKey,int codeNb, int languageCode = 0)
        {
            return GetKantechRequest(this.contentBuilder.GetFriendlyErrortextByNumberContent(sessionKey, codeNb, languageCode), KantechRestMethods.FRIENDLY_ERROR_TXT);
        }

        /// <summary>
        /// lastAccess and shortReturn default to 0 and are forwarded as given; the request is a
        /// GET.
        /// </summary>
        public RestRequest GetCardByIdRequest(string sessionKey, int id , int lastAccess = 0, int shortReturn = 0)
        {
            return GetKantechRequest(this.contentBuilder.GetCardByIdContent(sessionKey, id, lastAccess, shortReturn), KantechRestMethods.CARD_BY_ID);
        }

        public RestRequest GetCardByCardNumberRequest(string sessionKey, string number, int lastAccess = 0, int shortReturn = 0)
        {
            // This reuses CARD_BY_ID, which only decides the verb (GET); the number lookup comes
            // from the content builder.
            return GetKantechRequest(this.contentBuilder.GetCardByCardNumberContent(sessionKey, number, lastAccess, shortReturn), KantechRestMethods.CARD_BY_ID);
        }

        public RestRequest ModifyCardByIdRequest(string sessionKey, Card card)
        {
            // card.ID must have a value. A null ID makes .Value throw InvalidOperationException
            // before any request is built. The verb becomes PUT through MODIFY_CARD.
            var request = GetKantechRequest(this.contentBuilder.ModifyCardByIdContent(sessionKey, card.ID.Value), KantechRestMethods.MODIFY_CARD);
            // The whole card object becomes the request body, added after the resource and PUT
            // verb are in place.
            request.AddBody(card);
            return request;
        }

        public RestRequest AddCardRequest(string sessionKey, Card card)
        {
            // ADD_CARD maps to POST. The resource carries only the session key, and the card data
            // travels in the body.
            var request = GetKantechRequest(this.contentBuilder.AddCardContent(sessionKey), KantechRestMethods.ADD_CARD);
            request.AddBody(card);
            return request;
        }

        /// <summary>
        /// ownerNb defaults to 0 and is passed to the content builder unchanged.
        /// </summary>
        public RestRequest GetOwnerDoorsRequest(string sessionKey, int ownerNb = 0)
        {
            return GetKantechRequest(this.contentBuilder.GetOwnerDoorsContent(sessionKey, ownerNb), KantechRestMethods.GET_LIST);
        }

        public RestRequest GetCardPictureByCardIdRequest(string sessionKey, int id, int pictureVersion = 0)
        {
            return GetKantechRequest(this.contentBuilder.GetCardPictureByCardIdContent(sessionKey, id, pictureVersion), KantechRestMethods.CARD_PICTURE);
        }

        /// <summary>
        /// Gives the same resource as the CONTROLLER, INPUT and RELAY cases of
        /// GetSmartlinkDatatableElementsList, here wrapped by GetKantechRequest with GET_LIST,
        /// which is also GET.
        /// </summary>
        public RestRequest GetOwnerDoorsWithExt(string sessionKey,  Dictionary<String, String> ext)
        {
            return GetKantechRequest(this.contentBuilder.GetOwnerElemsFromExtendList(sessionKey, ext), KantechRestMethods.GET_LIST);
        }

        public RestRequest GetRelatedCardRequest(string sessionKey, int id)
        {
            return GetKantechRequest(this.contentBuilder.GetCardReleatedByIdContent(sessionKey, id), KantechRestMethods.RELATED_CARD);
        }

        public RestRequest GetLockDoorRequest(string sessionKey, int id)
        {
            return GetKantechRequest(this.contentBuilder.LockDoorContent(sessionKey, id), KantechRestMethods.LOCK_DOOR);
        }

        public RestRequest GetUnlockDoorRequest(string sessionKey, int id)
        {
            return GetKantechRequest(this.contentBuilder.UnlockDoorContent(sessionKey, id), KantechRestMethods.UNLOCK_DOOR);
        }

        /// <summary>
        /// delay is passed to the content builder along with the door id; the request is a PUT.
        /// </summary>
        public RestRequest GetUnlockTempDoorRequest(string sessionKey, int id, int delay)
        {
            return GetKantechRequest(this.contentBuilder.UnlockTempDoorContent(sessionKey, id, delay), KantechRestMethods.UNLOCK_TEMP_DOOR);
        }

        /// <summary>
        /// With ExitReader true, both the content and the method type switch to the exit variant.
        /// Either way the verb is PUT. Enable, arm and disarm below follow the same pattern.
        /// </summary>
        public RestRequest GetDisableDoorRequest(string sessionKey, int elementId ,bool ExitReader = false)
        {
            if (ExitReader)
            {
                return GetKantechRequest(this.contentBuilder.DisableDoorExitContent(sessionKey,  elementId), KantechRestMethods.DISABLE_DOOR_EXIT);
            }

            return GetKantechRequest(this.contentBuilder.DisableDoorContent(sessionKey,  elementId), KantechRestMethods.DISABLE_DOOR);
        }

        public RestRequest GetEnableDoorRequest(string sessionKey, int elementId, bool ExitReader = false)
        {
            if (ExitReader)
            {
                return GetKantechRequest(this.contentBuilder.EnableDoorExitContent(sessionKey,  elementId), KantechRestMethods.ENABLE_DOOR_EXIT);
            }

            return GetKantechRequest(this.contentBuilder.EnableDoorContent(sessionKey,  elementId), KantechRestMethods.ENABLE_DOOR);
        }

        public RestRequest GetReturnScheduleDoorRequest(string sessionKey, int id)
        {
            return GetKantechRequest(this.contentBuilder.ReturnToScheduleContent(sessionKey, id), KantechRestMethods.RETURN_SCHEDULE_DOOR);
        }

     


        public RestRequest GetShuntInputRequest(string sessionKey, int id)
        {
            return GetKantechRequest(this.contentBuilder.ShuntInputContent(sessionKey, id), KantechRestMethods.SHUNT_INPUT);
        }

        /// <summary>
        /// Returns the input to normal supervision through RETURN_INPUT_NORMAL_SUPERVISION, which
        /// maps to PUT like the shunt and unshunt calls.
        /// </summary>
        public RestRequest GetShuntNormalInputRequest(string sessionKey, int id)
        {
            return GetKantechRequest(this.contentBuilder.ShuntInputNormalContent(sessionKey, id), KantechRestMethods.RETURN_INPUT_NORMAL_SUPERVISION);
        }

        public RestRequest AddOrUpdatePicture(string sessionKey, int id, byte[] array, string type ,string FileName)
        {

            // The content builder receives the image size as a decimal string of array.Length, so
            // array must not be null. type is a picture code such as "PNG" from GetPictureType,
            // and POST comes from ADD_OR_UPDATE_CARD_PICTURE.
            var request = GetKantechRequest(this.contentBuilder.AddOrUpdatePictureContent(sessionKey, id,array.Length.ToString(), type), KantechRestMethods.ADD_OR_UPDATE_CARD_PICTURE);
            request.AddHeader("Accept", KantechHelper.GetImageContentTypes(type));

            request.Parameters.Clear();
            // For a RequestBody parameter, RestSharp uses the name as the content type and the
            // byte array as the raw body. For example, type "PNG" sends the bytes as "image/png",
            // and an unknown code sends them as "image/bmp".
            request.AddParameter(KantechHelper.GetImageContentTypes(type), array, ParameterType.RequestBody);

            return request;
        }






        public RestRequest GetUnshuntInputRequest(string sessionKey, int id)
        {
            return GetKantechRequest(this.contentBuilder.UnshuntInputContent(sessionKey, id), KantechRestMethods.UNSHUNT_INPUT);
        }

        public RestRequest GetArmDoorRequest(string sessionKey, int elementId, bool ExitReader = false)
        {
            if (ExitReader)
            {
                return GetKantechRequest(this.contentBuilder.ArmDoorExitContent(sessionKey, elementId), KantechRestMethods.ARM_DOOR_EXIT);
            }

            return GetKantechRequest(this.contentBuilder.ArmDoorContent(sessionKey, elementId), KantechRestMethods.ARM_DOOR);
        }

        public RestRequest GetArmAlarmSystemRequest(string sessionKey, int elementId)
        {
            return GetKantechRequest(this.contentBuilder.ArmAlarmSystemContent(sessionKey, elementId), KantechRestMethods.ARM_ALARM_SYSTEM);
        }

        public RestRequest GetDisarmAlarmSystemRequest(string sessionKey, int elementId)
        {
            return GetKantechRequest(this.contentBuilder.DisarmAlarmSystemContent(sessionKey, elementId), KantechRestMethods.DISARM_ALARM_SYSTEM);
        }

        public RestRequest GetDisarmDoorRequest(string sessionKey, int elementId, bool ExitReader = false)
        {
            if (ExitReader)
            {
                return GetKantechRequest(this.contentBuilder.DisarmDoorExitContent(sessionKey, elementId), KantechRestMethods.DISARM_DOOR_EXIT);
            }

            return GetKantechRequest(this.contentBuilder.DisarmDoorContent(sessionKey, elementId), KantechRestMethods.DISARM_DOOR);
        }
      
        public RestRequest GetTurnOnRelayRequest(string sessionKey, int id)
        {
            return GetKantechRequest(this.contentBuilder.TurnOnRelayContent(sessionKey, id), KantechRestMethods.TURN_ON_RELAY);
        }

        public RestRequest GetTurnOnTempRelayRequest(string sessionKey, int id, int delay)
        {
            // delay goes to the content builder with the relay id; TURN_ON_TEMP_RELAY maps to PUT.
            return GetKantechRequest(this.contentBuilder.TurnOnTempRelayContent(sessionKey, id, delay), KantechRestMethods.TURN_ON_TEMP_RELAY);
        }

        public RestRequest GetTurnOffRelayRequest(string sessionKey, int id)
        {
            return GetKantechRequest(this.contentBuilder.TurnOffRelayContent(sessionKey, id), KantechRestMethods.TURN_OFF_RELAY);
        }

        public RestRequest GetDeleteCardByIdRequest(string sessionKey, int id)
        {
            // DELETE_CARD_BY_ID maps to DELETE. The id also goes into the content, and then into
            // the two parameters below.
            var request = GetKantechRequest(this.contentBuilder.GetDeleteCardByIdContentContent(sessionKey, id), KantechRestMethods.DELETE_CARD_BY_ID);
           
            // AddUrlSegment fills a "{id}" placeholder in the resource if one is present;
            // AddParameter also sends the id as a plain request parameter.
            request.AddUrlSegment("id", id);
            request.AddParameter("id", id);
            return request; 
        }

        public RestRequest GetDeleteCardByCardNbRequest(string sessionKey, string cardNb)
        {
            // Deleting by card number reuses DELETE_CARD_BY_ID, so it is also a DELETE, but no id
            // segment or parameter is added.
            return GetKantechRequest(this.contentBuilder.GetDeleteCardByCardNbContentContent(sessionKey,  cardNb), KantechRestMethods.DELETE_CARD_BY_ID);
        }


        /// <summary>
        /// This is the only request built without a session key; it maps to GET.
        /// </summary>
        public RestRequest IsSmartServiceConnected()
        {
            return GetKantechRequest(this.contentBuilder.IsSmartServiceConnected(), KantechRestMethods.IS_SMARTSERVICE_CONNECTED);
        }

        /// <summary>
        /// content becomes the whole Resource string; the switch only picks the HTTP verb.
        /// </summary>
        private RestRequest GetKantechRequest(string content, KantechRestMethods methodType)
        {
            var restRequest = new RestRequest();

            restRequest.Resource = content;

            switch (methodType)
            {
                // Read-style operations, including login, logout and list calls, go out as GET.
                case KantechRestMethods.ELEMENT_STATUS:
                case KantechRestMethods.CARD_BY_ID:
                case KantechRestMethods.CARD_PICTURE:
                case KantechRestMethods.RELATED_CARD:
                case KantechRestMethods.LOGIN:
                case KantechRestMethods.LOGOUT:
                case KantechRestMethods.GET_LIST:
                case KantechRestMethods.IS_SMARTSERVICE_CONNECTED:
                case KantechRestMethods.CONTROLLER_FEATURE:
                case KantechRestMethods.FRIENDLY_ERROR_TXT:
                case KantechRestMethods.ELEM_BY_NB:
                    restRequest.Method = Method.GET;
                    break;
                // Commands that change a door, input, relay, alarm system or card state are sent
                // as PUT.
                case KantechRestMethods.LOCK_DOOR:
                case KantechRestMethods.UNLOCK_DOOR:
                case KantechRestMethods.UNLOCK_TEMP_DOOR:
                case KantechRestMethods.DISABLE_DOOR:
                case KantechRestMethods.DISABLE_DOOR_EXIT:
                case KantechRestMethods.ENABLE_DOOR:
                case KantechRestMethods.ENABLE_DOOR_EXIT:
                case KantechRestMethods.RETURN_SCHEDULE_DOOR:
                case KantechRestMethods.SHUNT_INPUT:
                case KantechRestMethods.UNSHUNT_INPUT:
                case KantechRestMethods.ARM_DOOR:
                case KantechRestMethods.DISARM_DOOR:
                case KantechRestMethods.ARM_DOOR_EXIT:
                case KantechRestMethods.DISARM_DOOR_EXIT:
                case KantechRestMethods.TURN_ON_RELAY:
                case KantechRestMethods.TURN_ON_TEMP_RELAY:
                case KantechRestMethods.TURN_OFF_RELAY:
                case KantechRestMethods.MODIFY_CARD:
                case KantechRestMethods.ARM_ALARM_SYSTEM:
                case KantechRestMethods.DISARM_ALARM_SYSTEM:
                case KantechRestMethods.RETURN_INPUT_NORMAL_SUPERVISION:
                    restRequest.Method = Method.PUT;
                    break;
                case KantechRestMethods.DELETE_CARD_BY_ID:
                    restRequest.Method = Method.DELETE;
                    break;
                // Creating a card and uploading a card picture use POST. Any method type not
                // listed in this switch keeps RestRequest's default verb.
                case KantechRestMethods.ADD_CARD:
                case KantechRestMethods.ADD_OR_UPDATE_CARD_PICTURE:
                    restRequest.Method = Method.POST;
                    break;

            }

            return restRequest;
        }
    }
}
