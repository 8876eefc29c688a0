/*
 * Describes one message type that can be subscribed to, by name and key. The three-argument
 * constructor derives four capability flags from the key: whether availability and delivery
 * settings apply, and whether the type can be sent or received. The flags have private setters and
 * are computed only there. The parameterless constructor leaves them all false, and a later change
 * to Key does not recompute them.
 */
using System;

namespace CalreVan
{
    [Serializable]
    public class OAPSubscriptionItem
    {
        public OAPSubscriptionItem() { }
        public OAPSubscriptionItem(string name, string key, OAPMessageAction ac) : this()
        {
            Name = name;
            Key = key;
            Action = ac;
            CanSetAvailability();
            CanSetDelivery();
            SetCanSend();
            SetCanReceive();
        }
        public OAPMessageAction Action { get; set; }

        public string Name { get; set; }
        public string Key { get; set; }

        public bool? State { get; set; }
        public bool? Availability { get; set; }
        public bool? Delivery { get; set; }

        public bool UseAvailability { get; private set; }
        public bool UseDelivery { get; private set; }
        public bool CanSend { get; private set; }
        public bool CanReceive { get; private set; }

        private void CanSetAvailability()
        {
            // Only Alarm, User_data and Availability_Query lack an availability setting. Every
            // other key, including null or unknown ones, gets true.
            UseAvailability = (Key == "Alarm" || Key == "User_data" || Key == "Availability_Query") ? false : true;
        }
        private void CanSetDelivery()
        {
            // Same rule as availability, except that Availability_Query keeps delivery.
            UseDelivery = (Key == "Alarm" || Key == "User_data") ? false : true;
        }
        private void SetCanSend()
        {
            // Matching is exact and case-sensitive, so an unknown or null key can be neither sent
            // nor received.
            CanSend = Key == "Availability_Activation"
                || Key == "Availability_Query"
                || Key == "Call_Setup"
                || Key == "Device_Property_Request"
                || Key == "Erase_Message"
                || Key == "Input_Activity"
                || Key == "Interactive_Message_Response"
                || Key == "Interactive_Message"
                || Key == "Location_Request"
                || Key == "Message"
                || Key == "Message_with_Confirmation_Request"
                || Key == "Message_Confirmation_Response"
                || Key == "Output_Activity"
                ;
        }
        private void SetCanReceive()
        {
            // Keys such as Message, Erase_Message and Input_Activity are in both lists and so work
            // both ways. Alarm and Status_Log are receive-only, while Call_Setup is send-only.
            CanReceive = Key == "Alarm"
                || Key == "Availability_Response"
                || Key == "Availability_Status"
                || Key == "Call_Setup_Response"
                || Key == "Device_Property_Response"
                || Key == "Erase_Message"
                || Key == "Input_Activity"
                || Key == "Interactive_Message"
                || Key == "Interactive_Message_Response"
                || Key == "Location_Data"
                || Key == "Location_Response"
                || Key == "Message"
                || Key == "Message_with_Confirmation_Request"
                || Key == "Message_Confirmation_Response"
                || Key == "Status_Log"
                || Key == "User_data"
                ;
        }
    }
}
