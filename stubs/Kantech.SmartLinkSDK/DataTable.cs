// Plain stand-in for the Kantech SmartLink SDK (vendor library, not served by any registry): the
// SmartLink data table the SmartService returns. A row is a key/value dictionary written as
// <item><key><string>KEY</string></key><value><SmartLinkDataValue><Value>v</Value></SmartLinkDataValue></value></item>;
// a table is a list of rows. The layout is this stand-in's own, as the SDK is absent.
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Kantech.SmartLinkSDK
{
    public interface ISmartLinkDataValue
    {
        string Value { get; set; }
    }

    public class SmartLinkDataValue : ISmartLinkDataValue
    {
        public string Value { get; set; }

        public override string ToString()
        {
            return Value;
        }

        /// <summary>The field as a number; a missing field throws.</summary>
        public static explicit operator int(SmartLinkDataValue value)
        {
            return int.Parse(value.Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static explicit operator string(SmartLinkDataValue value)
        {
            return value == null ? null : value.Value;
        }
    }

    public class SmartLinkDataRow : Dictionary<string, ISmartLinkDataValue>, IXmlSerializable
    {
        private static readonly XmlSerializer KeySerializer = new XmlSerializer(typeof(string));
        private static readonly XmlSerializer ValueSerializer = new XmlSerializer(typeof(SmartLinkDataValue));

        /// <summary>A field of the row, read as the value the table holds.</summary>
        public new SmartLinkDataValue this[string key]
        {
            get { return (SmartLinkDataValue)base[key]; }
            set { base[key] = value; }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            bool empty = reader.IsEmptyElement;
            reader.Read();
            if (empty)
            {
                return;
            }
            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                var key = (string)KeySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                var value = (SmartLinkDataValue)ValueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                reader.MoveToContent();
                this[key] = value;
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<string, ISmartLinkDataValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                KeySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                ValueSerializer.Serialize(writer, new SmartLinkDataValue { Value = pair.Value == null ? null : pair.Value.Value });
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }

    [XmlRoot("SmartLinkDataTable")]
    public class SmartLinkDataTable : List<SmartLinkDataRow>
    {
    }

    /// <summary>A short list entry of a component type; the code names it only as a type.</summary>
    public class LightComponent<T>
    {
    }
}
