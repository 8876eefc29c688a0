/*
 * Turns session keys, element numbers and login settings into relative request strings of the form
 * SmartService/Operation?query, with no leading slash. Most builders are a single String.Format
 * over their arguments. Apart from the login password and the encrypted login values, arguments
 * are inserted without URL encoding. GetLoginContent picks the login shape from the server
 * version. For encrypted logins it relies on the KantechRestEncrypt held in a static field, which
 * the encrypting constructor sets for all instances.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace IntegrationsCommunication.REST.KantechCommunication
{
    class KantechRestContentBuilder
    {
        /// <summary>
        /// Static, so the encryptor last passed to any instance is used by every instance,
        /// including ones built with the parameterless constructor. GetLoginContent throws
        /// NullReferenceException if none was ever set.
        /// </summary>
        public static KantechRestEncrypt _encryptor;
        private const String ServiceName = "SmartService";
        public KantechRestContentBuilder(KantechRestEncrypt encrypt)
        {
            _encryptor = encrypt;
        }

        public KantechRestContentBuilder() { }

        /// <summary>
        /// All four encrypted values are computed before the version check, so an encryptor, Login
        /// and Password are needed even for the plain-text branches; a null Login throws. The login
        /// name is lower-cased in every branch.
        /// </summary>
        public String GetLoginContent(KantechBaseRestParam baseParam,KantechRestSmartlinkVersion version)
        {
            // Base64 output can contain +, / and =, which UrlEncode escapes so they survive as
            // query values. Password is the key for the user name, for the password itself and for
            // the program value.
            string encUser = HttpUtility.UrlEncode(_encryptor.Encrypt(baseParam.Login.ToLower(), baseParam.Password));
            string encPassword = HttpUtility.UrlEncode(_encryptor.Encrypt(baseParam.Password, baseParam.Password));
            // A new GUID is appended after the program key on each call, so repeated logins send
            // different ConnectedProgram values.
            string encProg = HttpUtility.UrlEncode(_encryptor.Encrypt(String.Format("{0},{1}", baseParam.ConnectedProgramKey, Guid.NewGuid().ToString()), baseParam.Password));
            string encOperKey = HttpUtility.UrlEncode(_encryptor.Encrypt(baseParam.Login.ToLower(), baseParam.OperatorLoginKey));

            // Three branches send the lower-cased login unencoded and the password URL-encoded in
            // clear: IsEarlierThan7, and IsVersion7 with IsOlderOrEqualThan711 or IsOlderThan730.
            // Every other case sends the encrypted set with encrypted=1.
            if (version.IsEarlierThan7)
            {
                return String.Format("{0}/Login?userName={1}&password={2}", ServiceName, baseParam.Login.ToLower(),HttpUtility.UrlEncode(baseParam.Password));
            }
            else if (version.IsVersion7)
            {
                if (version.IsOlderOrEqualThan711)
                {
                    return String.Format("{0}/Login?userName={1}&password={2}",ServiceName,baseParam.Login.ToLower(),HttpUtility.UrlEncode(baseParam.Password));
                }
                else if (version.IsOlderThan730)
                {
                    return String.Format("{0}/Login?userName={1}&password={2}",ServiceName,baseParam.Login.ToLower(),HttpUtility.UrlEncode(baseParam.Password));
                }
                else
                {
                    return String.Format("{0}/Login?userName={1}&password={2}&encrypted=1&ConnectedProgram={3}&operatorLoginKey={4}",
                        ServiceName, encUser, encPassword, encProg, encOperKey);
                }
            }
            else if(version.IsVersion8)
            {
                // Only this branch can add DateFormat and TimeFormat, copied raw from baseParam.
                // With the full constructor's values these are yyyy-MM-dd and HH:mm:ss.
                if (baseParam.UseDateTimeFormatOnLogin)
                {
                    return String.Format("{0}/Login?userName={1}&password={2}&encrypted=1&ConnectedProgram={3}&operatorLoginKey={4}&DateFormat={5}&TimeFormat={6}",
                        ServiceName, encUser, encPassword, encProg, encOperKey, baseParam.DateFormat, baseParam.TimeFormat);
                }
                else
                {
                    return String.Format("{0}/Login?userName={1}&password={2}&encrypted=1&ConnectedProgram={3}&operatorLoginKey={4}",
                        ServiceName, encUser, encPassword, encProg, encOperKey);
                }
            }
            else
            {
                // A version that matches none of the checks gets the same encrypted form as
                // IsVersion8 without the format fields.
                return String.Format("{0}/Login?userName={1}&password={2}&encrypted=1&ConnectedProgram={3}&operatorLoginKey={4}",
                    ServiceName, encUser, encPassword, encProg, encOperKey);
            }
        }

        /// <summary>
        /// The session key is inserted as given, with no URL encoding, as in every builder below.
        /// </summary>
        public String GetLogoutContent(String sessionKey)
        {
            return String.Format("{0}/Logout?sdKey={1}", ServiceName, sessionKey);
        }

        public String GetAllDoorsContent(String sessionKey)
        {
            return String.Format("{0}/Doors?sdKey={1}", ServiceName, sessionKey);
        }

        /// <summary>
        /// Starts from GetListOwner and appends each pair as &amp;key=value, unencoded and in the
        /// dictionary's enumeration order. A null dictionary gives just the base; e.g. key K and
        /// {a:1} give SmartService/GetListOwner?sdKey=K&amp;a=1.
        /// </summary>
        public String GetOwnerElemsFromExtendList(String sessionKey,Dictionary<String,String> ext)
        {
            string qry = "";
            qry = String.Format("{0}/GetListOwner?sdKey={1}", ServiceName, sessionKey);
            if (ext != null)
            {
                foreach(var kv in ext)
                {
                    qry += String.Format("&{0}={1}", kv.Key, kv.Value);
                }
            }
            return qry;
        }

        /// <summary>
        /// Element numbers go into the path through ToString, e.g. nb 5 and key K give
        /// SmartService/Doors/5?sdKey=K.
        /// </summary>
        public String GetDoorByNbContent(String sessionKey, int nb)
        {
            return String.Format("{0}/Doors/{1}?sdKey={2}", ServiceName, nb.ToString(), sessionKey);
        }

        public String GetControllerByNbContent(String sessionKey, int nb)
        {
            return String.Format("{0}/Controllers/{1}?sdKey={2}", ServiceName, nb.ToString(), sessionKey);
        }

        public String GetAllRelaysContent(String sessionKey)
        {
            return String.Format("{0}/Relays?sdKey={1}", ServiceName, sessionKey);
        }

        public String GetAllInputsContent(String sessionKey)
        {
            return String.Format("{0}/Inputs?sdKey={1}", ServiceName, sessionKey);
        }

        public String GetAllControllersContent(String sessionKey)
        {
            return String.Format("{0}/Controllers?sdKey={1}", ServiceName, sessionKey);
        }

        public String GetAllPartitionsContent(String sessionKey)
        {
            return String.Format("{0}/Partitions?sdKey={1}", ServiceName, sessionKey);
        }

        /// <summary>
        /// controllerId is a string here and is placed in the path exactly as given.
        /// </summary>
        public String GetControllerFeaturesContent(String sessionKey,String controllerId)
        {
            return String.Format("{0}/ControllerFeatures/{1}?sdKey={2}", ServiceName, controllerId, sessionKey);
        }

        public String GetAllDoorsFromControllerContent(String sessionKey, int ControllerId)
        {
            return String.Format("{0}/Controllers/{1}/Doors?sdKey={2}", ServiceName,ControllerId.ToString(),sessionKey);
        }

        public String GetAllOutputsByDoorId(String sessionKey, int DoorId)
        {
            return String.Format("{0}/Doors/{1}/Outputs?sdKey={2}", ServiceName, DoorId.ToString(), sessionKey);
        }

        public String GetAllRelaysFromControllerContent(String sessionKey, int ControllerId)
        {
            return String.Format("{0}/Controllers/{1}/Relays?sdKey={2}", ServiceName, ControllerId.ToString(), sessionKey);
        }

        public String GetAllInputsFromControllerContent(String sessionKey, int ControllerId)
        {
            return String.Format("{0}/Controllers/{1}/Inputs?sdKey={2}", ServiceName, ControllerId.ToString(), sessionKey);
        }
        public String GetOutputsFromControllerContent(String sessionKey,int ControllerId)
        {
            return String.Format("{0}/Controllers/{1}/Outputs?sdKey={2}", ServiceName, ControllerId.ToString(), sessionKey);
        }

        /// <summary>
        /// The GetList builders differ only in componentId, which String.Format writes from a
        /// KantechComponentTypes member.
        /// </summary>
        public String GetAllAlarmSystems(String sessionKey)
        {
            return String.Format("{0}/GetList?sdKey={1}&componentId={2}", ServiceName, sessionKey, KantechComponentTypes.ALARMSYSTEM);
        }

        public String GetAllCards(String sessionKey)
        {
            return String.Format("{0}/Cards?sdKey={1}", ServiceName, sessionKey);
        }

        public String GetEvents(String sessionKey)
        {
            return String.Format("{0}/EventsNoWaitAndStayAlive?sdKey={1}", ServiceName, sessionKey);
        }

        public String GetAllCardAccessGroups(String sessionKey)
        {
            return String.Format("{0}/GetList?sdKey={1}&componentId={2}", ServiceName, sessionKey, KantechComponentTypes.CARDACCESSGROUP);
        }

        public String GetAllCardTypes(String sessionKey)
        {
            return String.Format("{0}/GetList?sdKey={1}&componentId={2}", ServiceName, sessionKey, KantechComponentTypes.CARDTYPE);
        }

        public String GetAllPanels(String sessionKey)
        {
            return String.Format("{0}/GetList?sdKey={1}&componentId={2}", ServiceName, sessionKey, KantechComponentTypes.PANEL);
        }

        public String GetAllApplications(String sessionKey)
        {
            return String.Format("{0}/GetList?sdKey={1}&componentId={2}", ServiceName, sessionKey, KantechComponentTypes.NTM);
        }

        /// <summary>
        /// The ids value is inserted verbatim, so any separators inside elementId reach the server
        /// unchanged.
        /// </summary>
        public String GetElementStatusContent(String sessionKey,String elementId)
        {
            return String.Format("{0}/ComponentsStates?ids={1}&sdKey={2}", ServiceName, elementId,sessionKey);
        }

        /// <summary>
        /// languageCode defaults to 0, and that value is still sent as LanguageBypassCode=0.
        /// </summary>
        public String GetFriendlyErrortextByNumberContent(String sessionKey, int  codeNb, int languageCode = 0)
        {
            return String.Format("{0}/GetFriendlyErrorCodeText?sdKey={1}&ErrorCode={2}&LanguageBypassCode={3}", ServiceName,sessionKey,codeNb.ToString(),languageCode.ToString());
        }

        /// <summary>
        /// Both flags are always sent as integers, e.g. id 12 with the defaults gives
        /// SmartService/Cards/12?sdKey=K&amp;includeLastAccess=0&amp;shortReturn=0.
        /// </summary>
        public String GetCardByIdContent(String sessionKey,int elementId,int lastAccess = 0,int shortReturn = 0 )
        {
            return String.Format("{0}/Cards/{1}?sdKey={2}&includeLastAccess={3}&shortReturn={4}", ServiceName, elementId.ToString(), sessionKey, lastAccess.ToString(), shortReturn.ToString());
        }


        /// <summary>
        /// Same path shape as GetCardByIdContent, with the card number string in place of the id
        /// and not encoded.
        /// </summary>
        public String GetCardByCardNumberContent(String sessionKey, String number, int lastAccess = 0, int shortReturn = 0)
        {
            return String.Format("{0}/Cards/{1}?sdKey={2}&includeLastAccess={3}&shortReturn={4}", ServiceName, number, sessionKey, lastAccess.ToString(), shortReturn.ToString());
        }

        /// <summary>
        /// ownerNb defaults to 0, which still appears in the path as Owners/0.
        /// </summary>
        public String GetOwnerDoorsContent(String sessionKey, int ownerNb = 0)
        {
            return String.Format("{0}/Owners/{1}/Doors?sdKey={2}", ServiceName, ownerNb.ToString(), sessionKey);
        }

        /// <summary>
        /// Produces exactly the same string as GetDeleteCardByIdContentContent; nothing in the
        /// string marks the kind of request.
        /// </summary>
        public String ModifyCardByIdContent(String sessionKey,int elementId)
        {
            return String.Format("{0}/Cards/{1}?sdKey={2}", ServiceName, elementId.ToString(), sessionKey);
        }

        /// <summary>
        /// The path segment id is literal text, not a number.
        /// </summary>
        public String AddCardContent(String sessionKey)
        {
            return String.Format("{0}/Cards/id?sdKey={1}", ServiceName, sessionKey);
        }

        /// <summary>
        /// A pictureVersion of 0 leaves the parameter out; e.g. id 3 and version 2 give
        /// SmartService/CardPictures/3?sdKey=K&amp;pictureVersion=2.
        /// </summary>
        public String GetCardPictureByCardIdContent(String sessionKey, int elementId, int pictureVersion = 0)
        {
            string qry = "";
            qry = String.Format("{0}/CardPictures/{1}?sdKey={2}", ServiceName, elementId.ToString(), sessionKey);
            if (pictureVersion != 0)
            {
                qry += "&pictureVersion=" + pictureVersion.ToString();
            }
            return qry;
        }

        public String GetCardReleatedByIdContent(String sessionKey,int elementId)
        {
            return String.Format("{0}/CardRelatedInfos/{1}?sdKey={2}", ServiceName, elementId.ToString(), sessionKey);
        }

        /// <summary>
        /// The door, reader, input, alarm and relay commands below share one shape,
        /// Operation?sdKey=...&amp;id=..., with the element number written by ToString.
        /// </summary>
        public String LockDoorContent(String sessionKey,int elementId)
        {
            return String.Format("{0}/LockDoor?sdKey={1}&id={2}", ServiceName, sessionKey,elementId.ToString());
        }

        public String UnlockDoorContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/UnlockDoor?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        /// <summary>
        /// delay is written as an integer after the id.
        /// </summary>
        public String UnlockTempDoorContent(String sessionKey, int elementId,int delay)
        {
            return String.Format("{0}/TemporarilyUnlockDoor?sdKey={1}&id={2}&delay={3}", ServiceName, sessionKey, elementId.ToString(),delay.ToString());
        }

        public String DisableDoorContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/DisableReader?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        /// <summary>
        /// The Exit builders use the operations whose names end in 2: DisableReader2,
        /// EnableReader2, ArmDoor2 and DisarmDoor2.
        /// </summary>
        public String DisableDoorExitContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/DisableReader2?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        public String EnableDoorContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/EnableReader?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        public String EnableDoorExitContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/EnableReader2?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        public String ReturnToScheduleContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/DoorBackToSchedule?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        /// <summary>
        /// Builds the same string as ShuntInputNormalContent, since both use
        /// InputContinuousSupervision; UnshuntInputContent uses InputNoSupervision.
        /// </summary>
        public String ShuntInputContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/InputContinuousSupervision?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        public String ShuntInputNormalContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/InputContinuousSupervision?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        public String UnshuntInputContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/InputNoSupervision?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        /// <summary>
        /// length and type are strings copied into the query unchanged.
        /// </summary>
        public String AddOrUpdatePictureContent(String sessionKey,int elementId, String length, String type)
        {
            return String.Format("{0}/CardPictures/{1}?sdKey={2}&length={3}&pictureType={4}", ServiceName, elementId.ToString(), sessionKey, length, type);
        }

        public String ArmAlarmSystemContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/ArmAlarmSystem?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }
      
        public String DisarmAlarmSystemContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/DisarmAlarmSystem?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        public String ArmDoorContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/ArmDoor?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }
        
        public String DisarmDoorContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/DisarmDoor?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }
        public String ArmDoorExitContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/ArmDoor2?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        public String DisarmDoorExitContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/DisarmDoor2?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        public String TurnOnRelayContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/ActivateRelay?sdKey={1}&id={2}", ServiceName, sessionKey, elementId.ToString());
        }

        public String TurnOnTempRelayContent(String sessionKey, int elementId, int delay)
        {
            return String.Format("{0}/TemporarilyActivateRelay?sdKey={1}&id={2}&delay={3}", ServiceName, sessionKey, elementId.ToString(), delay.ToString());
        }

        /// <summary>
        /// Writes the query name as ID in upper case, where the other commands use id.
        /// </summary>
        public String TurnOffRelayContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/DeactivateRelay?sdKey={1}&ID={2}", ServiceName, sessionKey, elementId.ToString());
        }


        public String GetDeleteCardByIdContentContent(String sessionKey, int elementId)
        {
            return String.Format("{0}/Cards/{1}?sdKey={2}", ServiceName, elementId.ToString(), sessionKey);
        }

        /// <summary>
        /// Same path as the by-number card read, without its query flags.
        /// </summary>
        public String GetDeleteCardByCardNbContentContent(String sessionKey, String CardNb)
        {
            return String.Format("{0}/Cards/{1}?sdKey={2}", ServiceName, CardNb, sessionKey);
        }

        /// <summary>
        /// The only builder that takes no session key, so it can be built before any login.
        /// </summary>
        public String IsSmartServiceConnected()
        {
            return String.Format("{0}/IsMac", ServiceName);
        }


    }
}
