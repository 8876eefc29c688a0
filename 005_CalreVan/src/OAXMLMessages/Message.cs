/*
 * Models the Message element: subject, body, indications, TTL, priority, tag and optional event
 * data. ShouldSerialize methods decide which optional parts are written. ToString renders the
 * event data when it is present, and otherwise the subject and body. Indication and
 * IndicationRepetition hold the beep, intensity, colour and repetition settings nested inside a
 * message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CalreVan.OAXMLMessages
{
    /// <summary>
    /// XmlInclude registers these types with any XmlSerializer built for Message. Subtypes such as
    /// OutputActivity can then be written with an xsi:type attribute and read back through a
    /// Message-typed member.
    /// </summary>
    [Serializable()]
    [XmlRoot(ElementName = "Message")]
    [XmlInclude(typeof(EraseMessage))]
    [XmlInclude(typeof(Alarm))]
    [XmlInclude(typeof(UserData))]
    [XmlInclude(typeof(InputActivity))]
    [XmlInclude(typeof(OutputActivity))]
    [XmlInclude(typeof(Location))]
    [XmlInclude(typeof(LocationRequest))]
    public class Message : OAPServiceBody
    {
        public Message()
        {
        }

        [XmlElement("Subject")]
        public string Subject { get; set; }

        [XmlElement("Body")]
        public string Body { get; set; }

        [XmlElement("Indication")]
        public List<Indication> Indications { get; set; }

        /// <summary>
        /// 1..2 attributes TTL and format in seconds <default›2 (min)</default>
        /// </summary>
        [XmlElement("TTL")]
        public int TTL { get; set; }

        [XmlElement("Priority")]
        public int Priority { get; set; }

        [XmlElement("Tag")]
        public string Tag { get; set; }

        [XmlElement("Event_Data")]
        public MessageEventData EventData { get; set; }

        public bool ShouldSerializeSubject() => this.Subject != null;
        public bool ShouldSerializeBody() => this.Body != null;
        public bool ShouldSerializeIndication() =>
            this.Indications == null ? false :
            this.Indications.Count > 0;

        /// <summary>
        /// TTL is written only when it is 0 or above, so setting it to -1 drops the element, while
        /// the default of 0 is still written.
        /// </summary>
        public bool ShouldSerializeTTL() => this.TTL > -1;

        /// <summary>
        /// Any non-null EventData makes the message an alert, even when all of its lists are empty.
        /// </summary>
        public bool IsAlert() => this.EventData != null ? true : false;


        public override string ToString()
        {
            var msgTxt = "";
            // Alerts are rendered from the Description of each event type and location, while
            // ordinary messages are rendered from Subject and Body.
            if (IsAlert())
            {
                var typesTxt = "";
                var locsTxt = "";
                // A Types or Locations list that is not set adds nothing to the text.
                if (EventData.Types != null)
                foreach (var type in EventData.Types)
                {
                    typesTxt += " " + type.Description;
                }

                if (this.EventData.Locations != null)
                foreach (var loc in this.EventData.Locations)
                {
                    locsTxt += " " + loc.Description;
                }
                // For example, types Fire and Smoke with one location Hall give " Fire Smoke
                // Hall", with a leading space and two spaces between the parts. Event data with no
                // lists gives a single space.
                msgTxt = $"{typesTxt} {locsTxt}";                
            }
            else
            {
                // A null Subject or Body becomes empty text, so a message with neither gives a
                // single space.
                msgTxt = $"{this.Subject} {this.Body}";
            }
            return msgTxt;
        }
    }

    [Serializable()]
    public class MessageUrgentOption
    {
        public MessageUrgentOption() { }
    }

    [Serializable()]
    public class Indication
    {
        [XmlElement("Beep")]
        public int Beep { get; set; }
        [XmlElement("Intensity")]
        public OAPMessageIntensity Intensity { get; set; }
        [XmlElement("Urgent")]
        public MessageUrgentOption Urgent { get; set; }
        [XmlElement("Colour")]
        public OAPMessageColour Colour { get; set; }
        [XmlElement("Repetition")]
        public List<IndicationRepetition> Repetitions { get; set; }

        /// <summary>
        /// Beep follows the same -1 rule as TTL: a value below 0 omits it.
        /// </summary>
        public bool ShouldSerializeBeep() => this.Beep > -1;
        public bool ShouldSerializeUrgent() => this.Urgent != null;
        public bool ShouldSerializeColour() => this.Colour != null;
        public bool ShouldSerializeRepetition() =>
            this.Repetitions == null ? false :
            this.Repetitions.Count > 0;
    }

    [Serializable()]
    public class IndicationRepetition
    {
        /// <summary>
        /// IntervalTime starts at 1, so a new repetition writes Interval_time 1 unless it is
        /// changed.
        /// </summary>
        public IndicationRepetition()
        {
            IntervalTime = 1;
        }

        [XmlElement("Interval_time")]
        public int IntervalTime { get; set; }
        [XmlElement("Number_of_repetitions")]
        public int NumberOfRepetitions { get; set; }

        public bool ShouldSerializeIntervalTime() => this.IntervalTime != null;
        public bool ShouldSerializeNumberOfRepetitions() => this.NumberOfRepetitions != null;
    }
}
