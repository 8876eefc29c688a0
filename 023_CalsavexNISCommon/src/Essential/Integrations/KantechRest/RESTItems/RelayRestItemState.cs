/*
 * Reads a relay's state row. Controller existence and failure become YES, NO or DISABLED. The
 * RELAYEXIST and ACTIVATETEMPO flags become true, false or null. GetRelayState maps the STATE
 * keyword to one of sixteen relay states.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems
{
    public class RelayRestItemState : BaseRestItemState
    {
        public RelayRestItemState(SmartLinkDataRow row) : base(row)
        {
        }

        /// <summary>
        /// CONTROLLEREXIST uses the shared yes/no spellings, and a missing key gives DISABLED.
        /// </summary>
        public KantechRestItemControllerState ControllerExists
        {
            get
            {
                var data = GetStringValue("CONTROLLEREXIST");
                return GetControllerState(data);
            }
        }
        /// <summary>
        /// CONTROLLERFAILURE maps the same way: "1" gives YES and "0" gives NO.
        /// </summary>
        public KantechRestItemControllerState ControllerFailure
        {
            get
            {
                var data = GetStringValue("CONTROLLERFAILURE");
                return GetControllerState(data);
            }
        }
        

        /// <summary>
        /// Null when RELAYEXIST is missing or unrecognised, which is separate from false for "0" or
        /// no.
        /// </summary>
        public bool? RelayExists
        {
            get
            {
                var data = GetStringValue("RELAYEXIST");
                return GetPropertyBoolValue(data);
            }
        }
        
        /// <summary>
        /// ACTIVATETEMPO parses with the same yes/no rules.
        /// </summary>
        public bool? ActivateTempo
        {
            get
            {
                var data = GetStringValue("ACTIVATETEMPO");
                return GetPropertyBoolValue(data);
            }
        }
        /// <summary>
        /// Passes the raw STATE text to GetRelayState. InputRestItemState also reads a STATE key
        /// but maps it to input states.
        /// </summary>
        public KantechRestRelayState RelayState
        {
            get
            {
                var data = GetStringValue("STATE");
                return GetRelayState(data);
            }
        }



        /// <summary>
        /// Matches sixteen keywords exactly and case-sensitively. Anything else stays Deactivate,
        /// including empty text from a missing STATE key, so a relay with no readable state reports
        /// as deactivated. For example, "ACTIVATEALARMSYSTEMBELL" gives ActivateAlarmSystemBell,
        /// while "activateoperator" gives Deactivate.
        /// </summary>
        public KantechRestRelayState GetRelayState(string data)
        {
            KantechRestRelayState _val = KantechRestRelayState.Deactivate;
            switch (data)
            {
                case "DEACTIVATE":
                    _val = KantechRestRelayState.Deactivate;
                    break;
                case "ACTIVATEOPERATOR":
                    _val = KantechRestRelayState.ActivateOperator;
                    break;
                case "ACTIVATESCHEDULE":
                    _val = KantechRestRelayState.ActivateSchedule;
                    break;
                case "ACTIVATEINPUT":
                    _val = KantechRestRelayState.ActivateInput;
                    break;
                case "ACTIVATEAREA":
                    _val = KantechRestRelayState.ActivateArea;
                    break;
                case "ACTIVATEEVENT":
                    _val = KantechRestRelayState.ActivateEvent;
                    break;
                case "ACTIVATEALARMSYSTEM":
                    _val = KantechRestRelayState.ActivateAlarmSystem;
                    break;
                case "ACTIVATEALARMSYSTEMSTATUS":
                    _val = KantechRestRelayState.ActivateAlarmSystemStatus;
                    break;
                case "ACTIVATEALARMSYSTEMPOSTPONE":
                    _val = KantechRestRelayState.ActivateAlarmSystemPostpone;
                    break;
                // The mapping is by explicit assignment, so the enum member names need not match
                // the keyword text.
                case "ACTIVATEALARMSYSTEMENTRYDELAY":
                    _val = KantechRestRelayState.ActivateAlamrSystemEntryDelay;
                    break;
                case "ACTIVATEALARMSYSTEMEXITDELAY":
                    _val = KantechRestRelayState.ActivateAlarmSystemExitDelay;
                    break;
                case "ACTIVATEALARMSYSTEMARMINGDELAY":
                    _val = KantechRestRelayState.ActivaeAlarmSystemArmingDelay;
                    break;
                case "ACTIVATEALARMSYSTEMPREVENTARMING":
                    _val = KantechRestRelayState.ActivateAlarmSystemPreventArming;
                    break;
                case "ACTIVATEALARMSYSTEMALARM1":
                    _val = KantechRestRelayState.ActivateAlarmSystemAlarm1;
                    break;
                case "ACTIVATEALARMSYSTEMALARM2":
                    _val = KantechRestRelayState.ActivateAlarmSystemAlarm2;
                    break;
                case "ACTIVATEALARMSYSTEMBELL":
                    _val = KantechRestRelayState.ActivateAlarmSystemBell;
                        break;
            }
            return _val;
        }
    }
}
