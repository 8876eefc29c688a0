/*
 * Maps XML element names to the classes that model them, and the whole map is filled in the
 * constructor. For the classes shown in this document, each key equals the XmlRoot name of its
 * type, so a root element name can select the type to deserialize into.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    public class OAPServiceFunctionsDictionary : Dictionary<String, Type>
    {
        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated key, so listing a name twice fails
        /// when the map is built. Keys compare case-sensitively, so Location_data would not match
        /// Location_Data.
        /// </summary>
        public OAPServiceFunctionsDictionary()
        {
            this.Add("Alarm", typeof(Alarm));
            this.Add("Message", typeof(Message));
            this.Add("Message_with_Confirmation_Request", typeof(MessageWithConfirmationRequest));
            this.Add("Message_Confirmation_Response", typeof(MessageConfirmationResponse));

            this.Add("Interactive_Message", typeof(InteractiveMessage));
            this.Add("Interactive_Message_Response", typeof(InteractiveMessageResponse));
            this.Add("Erase_Message", typeof(EraseMessage));
            this.Add("User_data", typeof(UserData));
            this.Add("Input_Activity", typeof(InputActivity));
            this.Add("Output_Activity", typeof(OutputActivity));

            this.Add("Location_Data", typeof(LocationData));
            this.Add("Location_Request", typeof(LocationRequest));
            this.Add("Location_Response", typeof(LocationResponse));
            this.Add("Location", typeof(Location));

            this.Add("Availability_Status", typeof(AvailabilityStatus));
            this.Add("Availability_Query", typeof(AvailabilityQuery));
            this.Add("Availability_Response", typeof(AvailabilityResponse));
            this.Add("Availability_Activation", typeof(AvailabilityActivation));

            // Delivery Status Message
            this.Add("Delivery_Status", typeof(DeliveryStatus));

            //Status Log
            this.Add("Status_Log", typeof(StatusLog));
        }
    }
}
