/*
 * Wraps one SmartLink data row that reports application state and turns its COMMUNICATIONSTATE
 * text into a nullable communication-state value, on top of the status id, unique id and result
 * readers inherited from BaseRestItemState.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems
{
    public class ApplicationStateRestItem : BaseRestItemState
    {
        public ApplicationStateRestItem(SmartLinkDataRow row) : base(row)
        {
        }
        public KantechRestItemCommunicationState? CommunicationState
        {
            get
            {
                var data = GetStringValue("COMMUNICATIONSTATE");
                return GetCommunicationState(data);
            }
        }
        /// <summary>
        /// Matching is exact and case-sensitive: "OK" and "FAILURE" map to their values, and
        /// anything else gives null, including the empty text returned for a missing key. The
        /// FAILURE start value is therefore always overwritten.
        /// </summary>
        public KantechRestItemCommunicationState? GetCommunicationState(string data)
        {
            KantechRestItemCommunicationState? _val = KantechRestItemCommunicationState.FAILURE;
            if (data =="OK")
            {
                _val = KantechRestItemCommunicationState.OK;
            }
            else if(data =="FAILURE")
            {
                _val = KantechRestItemCommunicationState.FAILURE;
            }
            else
            {
                _val = null;
            }

            return _val;
        }
    }
}
