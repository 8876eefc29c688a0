/*
 * Wraps one SmartLink event row and exposes its keyed fields as text, ints or nullable ids. An
 * event can name up to four components. Each component slot has text (PnTXT), an object type
 * (PnOBJ) and an id (PnID), and an id of "0" marks the slot as unused. The lookup methods pick a
 * slot in one of two ways: by preference, highest slot first, or by matching a requested component
 * type against each slot's numeric object type. ToString joins the event number, text and date
 * with the preferred slot's id and text.
 */
using Kantech.SmartLinkSDK;
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems
{
    public class EventRestItem : BaseRestItem
    {
        private SmartLinkDataRow _currentRow;

        public EventRestItem(SmartLinkDataRow row) : base(row)
        {
            _currentRow = row;
        }

        public string UniqueMessageID
        {
            get { return GetStringValue("UUID"); }
        }
        public string EventSource
        {
            get { return GetStringValue("SRC");}
        }
        public DateTime EventDate
        {
            get { return GetValue<DateTime>("DT"); }
        }
        /// <summary>
        /// Returns the raw DT text unchanged.
        /// </summary>
        public string EventDateText
        {
            get { return GetStringValue("DT"); }
        }
        public string EventText
        {
            get { return GetStringValue("ETXT"); }
        }
        /// <summary>
        /// Reads ENUM through GetValue&lt;int&gt;, so missing or non-numeric text gives 0.
        /// </summary>
        public int EventNumber
        {
            get { return GetValue<int>("ENUM"); }
        }
        public string DatabaseAction
        {
            get { return GetStringValue("DB"); }
        }
        public string ColorValue
        {
            get { return GetStringValue("CL"); }
        }
        public string ColorType
        {
            get { return GetStringValue("CLT"); }
        }
        public string WatchListValue
        {
            get { return GetStringValue("WLST"); }
        }
        public string Cluster
        {
            get { return GetStringValue("CLUSTER"); }
        }
        public string WorkstationReference
        {
            get { return GetStringValue("NTM"); }
        }
        public string GatewayReference
        {
            get { return GetStringValue("GSI"); }
        }
        public string SiteConnectionreference
        {
            get { return GetStringValue("SITE"); }
        }
        public string GraphicAssociated
        {
            get { return GetStringValue("GRAPHIC"); }
        }
        public string VideoViewAssociated
        {
            get { return GetStringValue("VWIEW"); }
        }
        public string UniqueVideoRecordID
        {
            get { return GetStringValue("UVIDEO"); }
        }
        public string ComponentOneText
        {
            get { return GetStringValue("P1TXT"); }
        }
        public string ComponentOneObjectType
        {
            get { return GetStringValue("P1OBJ"); }
        }
        /// <summary>
        /// Both "0" and text that is missing or not an integer give null. A slot with a zero id is
        /// therefore treated exactly like an absent slot by every method below that tests HasValue.
        /// </summary>
        public int? ComponentOneID
        {
            get
            {
                var _id = GetStringValue("P1ID");
                if(_id == "0")
                {
                    return null;
                }
                return GetIntValue(_id);
            }
        }
        public string ComponentTwoText
        {
            get { return GetStringValue("P2TXT"); }
        }
        public string ComponentTwoObjectType
        {
            get { return GetStringValue("P2OBJ"); }
        }
        public int? ComponentTwoID
        {
            get
            {
                var _id = GetStringValue("P2ID");
                if (_id == "0")
                {
                    return null;
                }
                return GetIntValue(_id);
            }
        }
        public string ComponentThreeText
        {
            get { return GetStringValue("P3TXT"); }
        }
        public string ComponentThreeObjectType
        {
            get { return GetStringValue("P3OBJ"); }
        }
        public int? ComponentThreeID
        {
            get
            {
                var _id = GetStringValue("P3ID");
                if (_id == "0")
                {
                    return null;
                }

                return GetIntValue(_id);
            }
        }
        public string ComponentFourText
        {
            get { return GetStringValue("P4TXT"); }
        }
        public string ComponentFourObjectType
        {
            get { return GetStringValue("P4OBJ"); }
        }
        public int? ComponentFourID
        {
            get
            {
                var _id = GetStringValue("P4ID");
                if (_id == "0")
                {
                    return null;
                }

                return GetIntValue(_id);
            }
        }
        public string EventToBeAcknowledge
        {
            get { return GetStringValue("TBA"); }
        }
        public string UniqueIdReferenceEvent
        {
            get { return GetStringValue("REF"); }
        }

        /// <summary>
        /// Takes the id of the highest-numbered slot that has one and returns 0 if none does. For
        /// example, with P1ID "5", P2ID "0", P3ID "9" and no P4ID, the result is 9.
        /// </summary>
        public int GetCurrentDeviceNumber()
        {
            int _val = 0;
            if (ComponentFourID.HasValue )
            {
                _val = ComponentFourID.Value;
            }
            else if (ComponentThreeID.HasValue)
            {
                _val = ComponentThreeID.Value;
            }
            else if (ComponentTwoID.HasValue)
            {
                _val = ComponentTwoID.Value;
            }
            else if (ComponentOneID.HasValue)
            {
                _val = ComponentOneID.Value;
            }
            return _val;
        }
        /// <summary>
        /// Walks the slots in the same order as GetCurrentDeviceNumber, so ToString pairs the
        /// chosen id with the text of the same slot.
        /// </summary>
        private string GetCurrentDeviceText()
        {
            string _val = "";
            if (ComponentFourID.HasValue)
            {
                _val = ComponentFourText;
            }
            else if (ComponentThreeID.HasValue)
            {
                _val = ComponentThreeText;
            }
            else if (ComponentTwoID.HasValue)
            {
                _val = ComponentTwoText;
            }
            else if (ComponentOneID.HasValue)
            {
                _val = ComponentOneText;
            }
            return _val;
        }
        /// <summary>
        /// There is no else between the checks, so a later match overwrites an earlier one. When
        /// several slots match, the lowest-numbered wins. For example, if P1OBJ and P3OBJ both
        /// equal the requested type with P1ID "4" and P3ID "7", the result is 4. The &amp;&amp;
        /// means a slot's object type is only converted when its id is present. Convert.ToInt32
        /// throws FormatException on a non-numeric object type such as "". The result is 0 when
        /// nothing matches.
        /// </summary>
        public int GetElementrId(IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes Component)
        {
            int _val = 0;
            if(ComponentFourID.HasValue && Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentFourObjectType)))
            {
                _val = ComponentFourID.Value;
            }
             if(ComponentThreeID.HasValue && Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentThreeObjectType)))
            {
                _val = ComponentThreeID.Value;
            }
             if(ComponentTwoID.HasValue && Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentTwoObjectType)))
            {
                _val = ComponentTwoID.Value;
            }
             if(ComponentOneID.HasValue && Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentOneObjectType)))
            {
                _val = ComponentOneID.Value;
            }
            return _val;
        }
        /// <summary>
        /// Uses the same slot order and overwrite rule as GetElementrId, so for a given type both
        /// methods report the same slot.
        /// </summary>
        public string GetElementText(IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes Component)
        {
            string _val = "";
            if (ComponentFourID.HasValue && Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentFourObjectType)))
            {
                _val = ComponentFourText;
            }
            if (ComponentThreeID.HasValue && Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentThreeObjectType)))
            {
                _val = ComponentThreeText;
            }
            if (ComponentTwoID.HasValue && Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentTwoObjectType)))
            {
                _val = ComponentTwoText;
            }
            if (ComponentOneID.HasValue && Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentOneObjectType)))
            {
                _val = ComponentOneText;
            }
            return _val;
        }

        /// <summary>
        /// There is no HasValue guard here, so all four object types are converted on every call,
        /// and each must be numeric text or Convert.ToInt32 throws. A matching slot can still yield
        /// a null ID when its id was "0". The lowest-numbered matching slot wins. If none matches,
        /// the returned object has Text, ObjectType and ID all null.
        /// </summary>
        public ComponentObjectEvent GetComponentElement(IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes Component)
        {
            ComponentObjectEvent _val = new ComponentObjectEvent();
            if (Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentFourObjectType)))
            {
                _val.ID = ComponentFourID;
                _val.ObjectType = ComponentFourObjectType;
                _val.Text = ComponentFourText;
            }
            if (Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentThreeObjectType)))
            {
                _val.ID = ComponentThreeID;
                _val.ObjectType = ComponentThreeObjectType;
                _val.Text = ComponentThreeText;
            }
            if (Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentTwoObjectType)))
            {
                _val.ID = ComponentTwoID;
                _val.ObjectType = ComponentTwoObjectType;
                _val.Text = ComponentTwoText;
            }
            if (Component == (IntegrationsCommunication.REST.KantechCommunication.KantechComponentTypes)(Convert.ToInt32(ComponentOneObjectType)))
            {
                _val.ID = ComponentOneID;
                _val.ObjectType = ComponentOneObjectType;
                _val.Text = ComponentOneText;
            }
            return _val;
        }

        /// <summary>
        /// Every value is read from the row again through the getters. The component id and text
        /// come from the highest-numbered slot with an id.
        /// </summary>
        public override string ToString()
        {
            return string.Format("EventNumber: {0}, EventText: {1}, EventDate: {2}, ComponentId: {3}, ComponentText: {4}", EventNumber.ToString(), EventText, EventDate.ToString(), GetCurrentDeviceNumber(), GetCurrentDeviceText());
        }
    }

    /// <summary>
    /// Holds one component slot of an event: its text, its raw object type text and its id. ID is
    /// null when the slot's id was "0" or unparsable.
    /// </summary>
    public class ComponentObjectEvent
    {
        public string Text { get; set; }

        public string ObjectType { get; set; }

        public int? ID { get; set; }
    }
}
