/*
 * Reads a component's header fields and a list of key/value items from XML into typed properties
 * and a SmartLinkDataRow. It implements IXmlSerializable, so XmlSerializer hands it the reader
 * directly. ReadXml builds ExtendedFields, and GetStringValue, GetSchema and WriteXml all work on
 * that row afterwards. WriteXml emits only the row.
 */
using Kantech.SmartLinkSDK;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IntegrationsCommunication.REST.KantechCommunication.Components
{
    public class CustomLightComponent : IXmlSerializable
    {
        [XmlElement("Session")]
        public string Session { get; set; }
        [XmlElement("ID")]
        public int? ID { get; set; }
        [XmlElement("Description")]
        public string Description { get; set; }
        [XmlElement("Object")]
        public string Object { get; set; }
        [XmlElement("Owner")]
        public string Owner { get; set; }
        /// <summary>
        /// Stays null until ReadXml meets its first item element, which creates the row.
        /// </summary>
        [XmlIgnore]
        public SmartLinkDataRow ExtendedFields { get; set; }

        [XmlIgnore]
        private List<KeyValuePair<string, SmartLinkDataValue>> KeysValues = new List<KeyValuePair<string, SmartLinkDataValue>>();

        public CustomLightComponent()
        {

        }

        /// <summary>
        /// Returns the Value text stored under key, or an empty string when the key is absent.
        /// ExtendedFields is dereferenced directly, so it must already have been filled by ReadXml.
        /// </summary>
        protected string GetStringValue(string key)
        {
            string result = "";
            if (ExtendedFields.ContainsKey(key) && ExtendedFields.TryGetValue(key, out ISmartLinkDataValue val))
            {
                result = (ExtendedFields[key] as SmartLinkDataValue).Value;
            }
            return result;
        }

        #region Interface IXmlSerializable
        public XmlSchema GetSchema()
        {
            return ExtendedFields.GetSchema();
        }

        /// <summary>
        /// Works through a subtree reader so it cannot read past this element. It expects the
        /// header elements in the order Session, ID, Description, Object, Owner. Each if tests the
        /// node the previous read left current, so an element out of that order is not matched.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            using (XmlReader inner = reader.ReadSubtree())
            {
                inner.MoveToContent();

                // Moves from the wrapper element to its first child. An empty wrapper stops here
                // and leaves every property unchanged.
                if (inner.Read() && inner.NodeType != XmlNodeType.EndElement)
                {
                    if (inner.Name == "Session")
                    {
                        Session = inner.ReadElementContentAsString();
                    }
                    if (inner.Name == "ID")
                    {
                        // Convert.ToInt32 throws FormatException for non-numeric text, including
                        // an empty element.
                        ID = Convert.ToInt32(inner.ReadElementContentAsString());
                    }
                    if (inner.Name == "Description")
                    {
                        Description = inner.ReadElementContentAsString();
                    }
                    if (inner.Name == "Object")
                    {
                        Object = inner.ReadElementContentAsString();
                    }
                    if (inner.Name == "Owner")
                    {
                        Owner = inner.ReadElementContentAsString();
                    }
                    // Each item carries one key child and one value child. The loop repeats while
                    // the node left current after an item is another item element.
                    while (inner.Name == "item")
                    {
                        string key = "";
                        SmartLinkDataValue value = null;
                        XmlReader sSubInner1 = inner.ReadSubtree();
                        sSubInner1.MoveToContent();
                        while (sSubInner1.Read())
                        {
                            if (sSubInner1.Name == "key")
                            {
                                // Reads the key with a string XmlSerializer over a reader limited
                                // to the key element.
                                XmlReader subInner2 = sSubInner1.ReadSubtree();
                                subInner2.MoveToContent();
                                subInner2.Read();
                                XmlSerializer subVoidSerializer2 = new XmlSerializer(typeof(string));
                                key = (string)subVoidSerializer2.Deserialize(subInner2);
                            }
                            if (sSubInner1.Name == "value")
                            {
                                XmlReader subInner2 = sSubInner1.ReadSubtree();
                                subInner2.MoveToContent();
                                subInner2.Read();
                                XmlSerializer subVoidSerializer2 = new XmlSerializer(typeof(SmartLinkDataValue));
                                value = (SmartLinkDataValue)subVoidSerializer2.Deserialize(sSubInner1);
                            }
                        }
                        if (ExtendedFields == null)
                        {
                            ExtendedFields = new SmartLinkDataRow();
                        }
                        // On a duplicate key the first value wins. For example, two items with key
                        // A and values 1 then 2 leave A mapped to 1.
                        if (!ExtendedFields.ContainsKey(key))
                        {
                            ExtendedFields.Add(key, value);
                        }

                        // Steps past the end of the current item so the while test sees the next
                        // sibling.
                        inner.Read();

                    }
                }
            }

            // Once the subtree reader is disposed, the outer reader sits on the wrapper's end tag.
            // This Read moves past it so the caller continues at the next node, as XmlSerializer
            // expects ReadXml to consume the whole element.
            reader.Read();
        }

        /// <summary>
        /// Writes only ExtendedFields; Session, ID, Description, Object and Owner are not emitted
        /// here.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            ExtendedFields.WriteXml(writer);
        }
        #endregion
    }
}
