/*
 * Reads a controller's state row. Existence and communication failure go through
 * GetControllerState and become YES, NO or DISABLED. The reset, tamper, AC and power flags go
 * through GetPropertyBoolValue and become true, false or null. Each getter reads the wrapped row
 * again on every call, with no caching.
 */
using Kantech.SmartLinkSDK;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems
{
    public class ControllerRestStateItem : BaseRestItemState
    {
        public ControllerRestStateItem(SmartLinkDataRow row) : base(row)
        {
        }

        /// <summary>
        /// Reads the EXIST key, whereas the door, input and relay items read CONTROLLEREXIST for
        /// their controller-exists property.
        /// </summary>
        public KantechRestItemControllerState ControllerExists
        {
            get
            {
                var data = GetStringValue("EXIST");
                return GetControllerState(data);
            }
        }
        /// <summary>
        /// An unrecognised CONTROLLERFAILURE value yields DISABLED rather than NO.
        /// </summary>
        public KantechRestItemControllerState ControllerCommunicationFailure
        {
            get
            {
                var data = GetStringValue("CONTROLLERFAILURE");
                return GetControllerState(data);
            }
        }
        /// <summary>
        /// Null means the HARDRESET key was absent or held something other than the accepted yes/no
        /// spellings.
        /// </summary>
        public bool? ControllerHardReset
        {
            get
            {
                var data = GetStringValue("HARDRESET");
                return GetPropertyBoolValue(data);
            }
        }
        public bool? ControllerSoftReset
        {
            get
            {
                var data = GetStringValue("SOFTRESET");
                return GetPropertyBoolValue(data);
            }
        }
        public bool? ControllerTamperAlarm
        {
            get
            {
                var data = GetStringValue("TAMPERALARM");
                return GetPropertyBoolValue(data);
            }
        }
        /// <summary>
        /// The schedule flags use the same yes/no parsing as their alarm counterparts but are read
        /// from separate keys.
        /// </summary>
        public bool? ControllerTamperSchedule
        {
            get
            {
                var data = GetStringValue("TAMPERSCHEDULE");
                return GetPropertyBoolValue(data);
            }
        }
        public bool? ControllerACAlarm
        {
            get
            {
                var data = GetStringValue("ACALARM");
                return GetPropertyBoolValue(data);
            }
        }
        public bool? ControllerACSchedule
        {
            get
            {
                var data = GetStringValue("ACSCHEDULE");
                return GetPropertyBoolValue(data);
            }
        }
        public bool? ControllerPowerAlarm
        {
            get
            {
                var data = GetStringValue("POWERALARM");
                return GetPropertyBoolValue(data);
            }
        }
        public bool? ControllerPowerSchedule
        {
            get
            {
                var data = GetStringValue("POWERSCHEDULE");
                return GetPropertyBoolValue(data);
            }
        }    
    }
}
