/*
 * Reads an alarm-system partition's state row. Each yes/no key becomes true, false or null through
 * GetPropertyBoolValue: existence, armed, two alarms, arming and disarming schedules, relay
 * status, entry and exit. Status id, unique id and result come from BaseRestItemState.
 */
using Kantech.SmartLinkSDK;
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems
{
    /// <summary>
    /// Every property is computed from the wrapped row on each read; the class adds no fields of
    /// its own.
    /// </summary>
    [Serializable]
    public class PartitionRestItemState : BaseRestItemState
    {
        public PartitionRestItemState(SmartLinkDataRow row) : base(row)
        {
        }

        /// <summary>
        /// Null when ALARMSYSTEMEXIST is absent, so callers must handle unknown as well as true and
        /// false.
        /// </summary>
        public bool? AlarmSystemExist
        {
            get
            {
                var data = GetStringValue("ALARMSYSTEMEXIST");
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

        /// <summary>
        /// ALARM1 and ALARM2 are read independently, and nothing here ties one to the other.
        /// </summary>
        public bool? Alarm1Activated
        {
            get
            {
                var data = GetStringValue("ALARM1");
                return GetPropertyBoolValue(data);
            }
        }

        public bool? Alarm2Activated
        {
            get
            {
                var data = GetStringValue("ALARM2");
                return GetPropertyBoolValue(data);
            }
        }

        public bool? ArmingSchedule
        {
            get
            {
                var data = GetStringValue("ARMINGSCHEDULE");
                return GetPropertyBoolValue(data);
            }
        }

        public bool? DisarmingSchedule
        {
            get
            {
                var data = GetStringValue("DISARMINGSCHEDULE");
                return GetPropertyBoolValue(data);
            }
        }

        public bool? RelayStatus
        {
            get
            {
                var data = GetStringValue("STATUSRELAY");
                return GetPropertyBoolValue(data);
            }
        }
        public bool? Entry
        {
            get
            {
                var data = GetStringValue("ENTRY");
                return GetPropertyBoolValue(data);
            }
        }

        public bool? Exit
        {
            get
            {
                var data = GetStringValue("EXIT");
                return GetPropertyBoolValue(data);
            }
        }

    }

}
