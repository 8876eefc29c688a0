/*
 * Wraps one outgoing OAPRequest and tracks which response statuses (acceptance, availability,
 * delivery) it expects and what came back for each. The constructor seeds the status list and
 * decides whether a reply is awaited. Callers then fill in entries through
 * ModifyResponseStatusList. IsError and ErrorText read those entries in the fixed order
 * acceptance, availability, delivery, and fall back to a StatusLog message body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalreVan.Request;
using CalreVan.OAXMLMessages;
using CalreVan.Response;

namespace CalreVan.Common
{
    public class SendingRequestItem
    {
        /// <summary>
        /// Shows the request's action when data exists, otherwise the default type name.
        /// </summary>
        public override string ToString()
        {
            if (Data != null) return Data.Action.ToString();
            return base.ToString();
        }

        /// <summary>
        /// Holds at most one entry per status type, because SetResponseResultUse skips types
        /// already present; every lookup below takes the first match.
        /// </summary>
        public List<OAPResponseStatusResult> ResponseResultList { get; set; }

        public OAPRequest Data { get; set; }

        /// <summary>
        /// True only when an Availability entry exists and is marked used; a missing entry reads as
        /// false.
        /// </summary>
        public bool WaitForAvailability
        {
            get { return WaitForStatusResut(OAPResponseStatusResultEnum.Availability); }
        }
        public bool WaitForDelivery
        {
            get { return WaitForStatusResut(OAPResponseStatusResultEnum.Delivery); }
        }


        public bool WaitForResponse { get; set; }

        public bool ResponseReturned { get; set; }

        public string ServiceId { get; set; }

        /// <summary>
        /// Uses an exact, case-sensitive match on the service string "OA-XML".
        /// </summary>
        public bool IsOAXMLService
        {
            get
            {
                if (Data != null && Data.Body != null && Data.Body.Service == "OA-XML") return true;
                return false;
            }
        }

        /// <summary>
        /// Returns IsUsed of the first entry of the given type, or false when the list is null or
        /// has no such entry.
        /// </summary>
        public bool WaitForStatusResut(OAPResponseStatusResultEnum en)
        {
            if (ResponseResultList != null)
            {
                var item = ResponseResultList.Where(x => x.Type == en).FirstOrDefault();
                if (item != null)
                {                
                    return item.IsUsed;
                }
            }
            return false;
        }

        public bool IsStatusLog
        {
            get
            {
                if (Data != null && Data.Body != null && Data.Body.OAService != null && 
                    Data.Body.OAService.MessageBody is StatusLog) return true;
                return false;
            }
        }

        /// <summary>
        /// Becomes true once any entry has received a Status, for example through
        /// ModifyResponseStatusList; entries seeded by the constructor carry none.
        /// </summary>
        public bool IsStatusResponse
        {
            get
            {
                if (ResponseResultList != null)
                {
                    if (ResponseResultList.Any(x => x.Status != null))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The first of acceptance, availability and delivery whose Value is true supplies the
        /// text. For example, acceptance false and availability true with Desc "x" gives "x". That
        /// text may be "" when its Status is missing. Otherwise a StatusLog body yields its text,
        /// plus AppSpec text and info when present, and anything else yields "Error".
        /// </summary>
        public string ErrorText
        {
            get
            {
                if (HasAcceptance()) return GetStatusDescription(OAPResponseStatusResultEnum.Acceptance);

                if (HasAvailability()) return GetStatusDescription(OAPResponseStatusResultEnum.Availability);

                if (HasDelivery()) return GetStatusDescription(OAPResponseStatusResultEnum.Delivery);

                if (IsStatusLog)
                {
                    var item = ((StatusLog)Data.Body.OAService.MessageBody);
                    var t = item.Text;
                    if (item.AppSpec != null) t = t + " " + item.AppSpec.Text + " " + item.AppSpec.Info;
                    return t;
                }

                return "Error";
            }
        }

        /// <summary>
        /// True when any of the three entries holds a Status whose IsError flag is set.
        /// </summary>
        bool IsStatusError
        {
            get
            {

                if (CheckIfStatusError(OAPResponseStatusResultEnum.Acceptance) ||
                    CheckIfStatusError(OAPResponseStatusResultEnum.Availability) ||
                    CheckIfStatusError(OAPResponseStatusResultEnum.Delivery)) return true;
                return false;
            }
        }

        public bool IsError
        {
            get
            {
                // A request with no data always counts as an error.
                if (Data == null) return true;

                // The header and body check applies only before any status has arrived. Once a
                // status is present, a missing header or body no longer makes this an error by
                // itself.
                if(!IsStatusResponse)
                {
                    if (Data.Header == null || Data.Body == null)
                    {
                        return true;
                    }
                }

                if (IsStatusResponse && IsStatusError) return true;
                // The cast is valid because IsStatusLog already checked the whole chain down to
                // MessageBody; the log's own CheckError then decides.
                if (IsStatusLog)
                {
                    return ((StatusLog)Data.Body.OAService.MessageBody).CheckError();
                }
                return false;
            }
        }

        /// <summary>
        /// Adds an entry only when its type is absent and never changes an existing entry's use
        /// flag, so the first call for each type wins.
        /// </summary>
        void SetResponseResultUse(OAPResponseStatusResultEnum type, bool isUsing)
        {
            if(ResponseResultList!=null)
            {

                if (!ResponseResultList.Any(x => x.Type == type))
                {
                    var s = new OAPResponseStatusResult(type, isUsing);
                    ResponseResultList.Add(s);
                }
            }

        }

       /// <summary>
       /// Overwrites Value and Status of the first entry of this type. It does nothing when no such
       /// entry exists, so it cannot add a new type.
       /// </summary>
       public void ModifyResponseStatusList(OAPResponseStatusResultEnum en, ResponseStatus st, bool value)
        {
            if (ResponseResultList != null)
            {
                var item = ResponseResultList.Where(x => x.Type == en).FirstOrDefault();
                if(item!=null)
                {
                    var i = ResponseResultList.IndexOf(item);
                    if(i!=-1)
                    {
                        ResponseResultList[i].Value = value;
                        ResponseResultList[i].Status = st;
                    }
                }
            }
        }

        /// <summary>
        /// p must not be null, since its Action is read before any check.
        /// </summary>
        public SendingRequestItem(OAPRequest p)
        {
            var mType = p.Action;
            Data = p;
            ServiceId = "";
            // These defaults assume no reply is awaited; only request actions on OA-XML services
            // change them.
            ResponseReturned = true;
            ResponseResultList = new List<OAPResponseStatusResult>();
            // Acceptance is added as used for every request.
            SetResponseResultUse(OAPResponseStatusResultEnum.Acceptance, true);

            if (Data != null)
            {
                if (Data.Body != null)
                {
                    if (Data.Body.Service == "OA-XML")
                    {
                        // With a null header no availability or delivery entries are added at all,
                        // so the HasAvailability, HasDelivery and WaitFor properties return false
                        // for them.
                        if (Data.Header != null)
                        {
                            SetResponseResultUse(OAPResponseStatusResultEnum.Availability, Data.Header.Availability != null);
                            SetResponseResultUse(OAPResponseStatusResultEnum.Delivery, Data.Header.Delivery != null);
                        }
                        if (Data.Body.OAService != null)
                        {
                            // Lowercased, and a null ServiceId becomes "".
                            ServiceId = Data.Body.OAService.ServiceId?.ToLower();
                            if (ServiceId == null) ServiceId = "";
                            // Actions that expect a reply mark the item as awaiting a response
                            // that has not yet returned.
                            if (isRequestAction(Data.Action))
                            {
                                WaitForResponse = true;
                                ResponseReturned = false;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Bodies for other services get availability and delivery entries marked
                        // unused.
                        SetResponseResultUse(OAPResponseStatusResultEnum.Availability, false);
                        SetResponseResultUse(OAPResponseStatusResultEnum.Delivery, false);
                    }
                }
                else
                {
                    // A missing body is treated the same way: both entries are marked unused.
                    SetResponseResultUse(OAPResponseStatusResultEnum.Availability, false);
                    SetResponseResultUse(OAPResponseStatusResultEnum.Delivery, false);
                }
            }

        }

        /// <summary>
        /// Lists the actions that expect a reply; every other action returns false.
        /// </summary>
        public bool isRequestAction(OAPMessageAction ac)
        {
            if (ac == OAPMessageAction.Interactive_Message) return true;
            if (ac == OAPMessageAction.Message_With_Confirmation_Request) return true;
            if (ac == OAPMessageAction.OAXMLAvailabilityActivation) return true;
            if (ac == OAPMessageAction.OAXMLAvailabilityQuery) return true;
            if (ac == OAPMessageAction.OAXMLAvailabilityStatus) return true;
            if (ac == OAPMessageAction.OAXMLInputActivity) return true;
            if (ac == OAPMessageAction.OAXMLLocationRequest) return true;
            if (ac == OAPMessageAction.OAXMLOutputActivity) return true;
            return false;
        }

        /// <summary>
        /// A null Value, a missing entry or a null list all read as false.
        /// </summary>
        bool GetStatusResult(OAPResponseStatusResultEnum en)
        {
            if (ResponseResultList == null) return false;
            var item = ResponseResultList.Where(x => x.Type == en).FirstOrDefault();
            if (item != null)
            {
                if (item.Value != null)
                {
                    return (bool)item.Value;
                }
            }
            return false;
        }
        /// <summary>
        /// Reads the entry's Status error flag, treating a missing entry or Status as no error.
        /// </summary>
        bool CheckIfStatusError(OAPResponseStatusResultEnum en)
        {
            if (ResponseResultList == null) return false;
            var item = ResponseResultList.Where(x => x.Type == en).FirstOrDefault();
            if (item != null)
            {
                if (item.Status != null)
                {
                    return item.Status.IsError;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns "" when the list, the entry or its Status is missing, which ErrorText passes on
        /// unchanged.
        /// </summary>
        string GetStatusDescription(OAPResponseStatusResultEnum en)
        {
            if (ResponseResultList == null) return "";
            var item = ResponseResultList.Where(x => x.Type == en).FirstOrDefault();
            if (item != null)
            {
                if (item.Status != null)
                {
                    return item.Status.Desc;
                }
            }
            return "";
        }

        /// <summary>
        /// True only after the acceptance entry's Value has been set to true.
        /// </summary>
        public bool HasAcceptance()
        {
            return GetStatusResult(OAPResponseStatusResultEnum.Acceptance);
        }

        public bool HasAvailability()
        {
            return GetStatusResult(OAPResponseStatusResultEnum.Availability);
        }

        public bool HasDelivery()
        {
            return GetStatusResult(OAPResponseStatusResultEnum.Delivery);
        }

    }
}
