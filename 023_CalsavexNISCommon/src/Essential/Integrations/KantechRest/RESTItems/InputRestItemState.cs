/*
 * Reads an input's state row. Controller existence and failure map through GetControllerState to
 * YES, NO or DISABLED. The input's own yes/no flags map through GetPropertyBoolValue to true,
 * false or null. The three mappers at the end turn the STATE, SUPERVISION and SHUNTEDBY keywords
 * into enums. The mappers match exact, case-sensitive text and keep their starting value when no
 * case matches.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems
{
    public class InputRestItemState : BaseRestItemState
    {
        public InputRestItemState(SmartLinkDataRow row) : base(row)
        {

        }

        /// <summary>
        /// Reads CONTROLLEREXIST. "yes", "Yes", "YES" or "1" give YES, and a missing key gives
        /// DISABLED.
        /// </summary>
        public KantechRestItemControllerState ControllerExists
        {
            get
            {
                var data = GetStringValue("CONTROLLEREXIST");
                return GetControllerState(data);
            }
        }
        public KantechRestItemControllerState ControllerFailure
        {
            get
            {
                var data = GetStringValue("CONTROLLERFAILURE");
                return GetControllerState(data);
            }
        }
        /// <summary>
        /// Null when INPUTEXIST is absent or holds unrecognised text, which is distinct from false
        /// for "0" or no.
        /// </summary>
        public bool? InputExists
        {
            get
            {
                var data = GetStringValue("INPUTEXIST");
                return GetPropertyBoolValue(data);
            }
        }
        public bool? IsArmed
        {
            get
            {
                var data = GetStringValue("ARMED");
                return GetPropertyBoolValue(data);
            }
        }
        public bool? IsTamper
        {
            get
            {
                var data = GetStringValue("TAMPER");
                return GetPropertyBoolValue(data);
            }
        }
        /// <summary>
        /// Looks up the key EXTERALDOOR exactly as written; the door item reads the same key.
        /// </summary>
        public bool? ExternalDoor
        {
            get
            {
                var data = GetStringValue("EXTERALDOOR");
                return GetPropertyBoolValue(data);
            }
        }
        /// <summary>
        /// Null means TROUBLE was absent or unrecognised, not that the input is free of trouble.
        /// </summary>
        public bool? IsInTrouble
        {
            get
            {
                var data = GetStringValue("TROUBLE");
                return GetPropertyBoolValue(data);
            }
        }

        /// <summary>
        /// Reads the STATE key. RelayRestItemState reads a key of the same name but maps it to
        /// relay states.
        /// </summary>
        public KantechRestItemInputState InputState
        {
            get
            {
                var data = GetStringValue("STATE");
                return GetInputState(data);
            }
        }

        public KantechRestItemInputSupervision InputSupervision
        {
            get
            {
                var data = GetStringValue("SUPERVISION");
                return GetInputSupervision(data);
            }
        }

        /// <summary>
        /// A missing SHUNTEDBY key reads as None, the same value the "NONE" keyword gives.
        /// </summary>
        public KantechRestItemInputShuntingSource InputShuntingSource
        {
            get
            {
                var data = GetStringValue("SHUNTEDBY");
                return GetInputShuntingSource(data);
            }
        }

        /// <summary>
        /// Starts at Normal, so unknown text, empty text and lower-case keywords all read as
        /// Normal, the same as a real "NORMAL".
        /// </summary>
        public KantechRestItemInputState GetInputState(string data)
        {
            KantechRestItemInputState _val = KantechRestItemInputState.Normal;
            switch (data)
            {
                case "NORMAL":
                        _val = KantechRestItemInputState.Normal;
                        break;
                case "NORMALNOTSUPERVISED":
                        _val = KantechRestItemInputState.NormalNotSupervised;
                        break;
                case "ALARM":
                        _val = KantechRestItemInputState.Alarm;
                        break;
                case "ALARMNOTSUPERVISED":
                        _val = KantechRestItemInputState.AlarmNotSupervised;
                        break;
                // Both the ACTIVATE and ACTIVATED spellings are accepted, and likewise for the
                // NOTSUPERVISED forms below. Each pair maps to one enum value.
                case "ACTIVATE":
                case "ACTIVATED":
                        _val = KantechRestItemInputState.Activated;
                        break;
                case "ACTIVATENOTSUPERVISED":
                case "ACTIVATEDNOTSUPERVISED":
                        _val = KantechRestItemInputState.ActivatedNotSupervised;
                        break;
            }
            
            return _val;
        }
        /// <summary>
        /// Unmatched text gives None. "NORMAL" here is a supervision mode and maps to Normal, while
        /// the same keyword under STATE is an input state.
        /// </summary>
        public KantechRestItemInputSupervision GetInputSupervision(string data)
        {
            KantechRestItemInputSupervision _val = KantechRestItemInputSupervision.None;
            switch (data)
            {
                case "NORMAL":
                        _val = KantechRestItemInputSupervision.Normal;
                        break;
                case "CONTINUOUS":
                        _val = KantechRestItemInputSupervision.Continuous;
                        break;
                case "NONE":
                        _val = KantechRestItemInputSupervision.None;
                        break;
                case "REVERSE":
                        _val = KantechRestItemInputSupervision.Reverse;
                        break;
            }
            return _val;
        }

        /// <summary>
        /// Eight keywords are mapped. Everything else gives None, including empty text, so None
        /// cannot distinguish a missing key from a real "NONE".
        /// </summary>
        public KantechRestItemInputShuntingSource GetInputShuntingSource(string data)
        {
           KantechRestItemInputShuntingSource _val = KantechRestItemInputShuntingSource.None;
            switch (data)
            {
                case "INPUT":
                        _val = KantechRestItemInputShuntingSource.Input;
                        break;
                case "INPUTTEMPO":
                        _val = KantechRestItemInputShuntingSource.InputTempo;
                        break;
                case "MANUAL":
                        _val = KantechRestItemInputShuntingSource.Manual;
                        break;
                case "MANUALTEMPO":
                        _val = KantechRestItemInputShuntingSource.ManualTempo;
                        break;
                case "DOORDISARMED":
                        _val = KantechRestItemInputShuntingSource.DoorDisarmed;
                        break;
                case "ENTRYDELAY":
                        _val = KantechRestItemInputShuntingSource.EntryDelay;
                    break;
                case "EXITDELAY":
                        _val = KantechRestItemInputShuntingSource.ExitDelay;
                        break;
                case "NONE":
                        _val = KantechRestItemInputShuntingSource.None;
                        break;
            }
            return _val;
        }

    }
}
