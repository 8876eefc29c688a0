/*
 * Base class for request messages. It frames a request's XML with a declaration and a byte-length
 * header, and holds the hooks that derived requests override: RequestName, GetRequestXML (which
 * ends in CreateMessage) and SetXML, which receives the reply node. ObjectToXmlString writes an
 * object's public properties as server XML by reflection, optionally only those that differ from
 * an old copy, and XmlElem wraps each value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Calteto.Messages
{
    public class Msg
    {
        #region CONSTANTS

        private static string headSTP = "STP/00/";
        /// <summary>
        /// The declared encoding is the same one Encoder uses, so the byte count written by
        /// CreateMessage is in the encoding the receiver is told to expect.
        /// </summary>
        private static string headerXML = "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>";
        private static string onlineDoorIpStatus = "<RequestCall><RequestName>OnlineIPDoor.GetOnlineStatusList</RequestName><Params><ExtDoorIDList/></Params></RequestCall>";
        private static string onlineDoorStatus = "<RequestCall><RequestName>OnlineDoor.GetOnlineStatusList</RequestName><Params><ExtDoorIDList/></Params></RequestCall>";
        private static string autitTrailAll = "<RequestCall><RequestName>CaltetoDBAuditTrail.Read</RequestName><Params><MaxCount>10000</MaxCount>"
                                        + "<ShowDoorIDAs>0</ShowDoorIDAs><ShowUserIDAs>0</ShowUserIDAs>"
                                        + "<FilterExpression>(EventDateTime >= \"2017-8-26\")</FilterExpression></Params></RequestCall>";
        #endregion CONSTANTS

        internal Encoding Encoder
        {
            get
            {
                // ISO-8859-1 maps each character to a single byte, so a byte length here equals
                // the character count.
                return Encoding.GetEncoding("ISO-8859-1");
            }
        }

        public Msg() { }

        internal byte[] GetMessagesByte(string msg)
        {
            return Encoder.GetBytes(msg);
        }

        internal string CreateMessage(string message)
        {
            // The length covers the declaration plus the body. Example: a body <A/> of 4 bytes
            // after the 43-byte declaration gives headSTP, then 47, then /, then the declaration
            // and the body.
            return headSTP + GetMessagesByte(headerXML + message).Length.ToString() + "/" + headerXML + message;
        }

        #region VIRTUAL VARIABLES

        /// <summary>
        /// The setter is private, so the base value stays null. Request classes override the getter
        /// with their own name.
        /// </summary>
        public virtual string RequestName { get; private set; }
        public virtual string RequestQuery { get; set; }

        #endregion VIRTUAL VARIABLES


        #region VIRTUAL METHODS

        public virtual void SetXML(System.Xml.XmlNode xn)
        {
        }
        /// <summary>
        /// Used by classes that don't override it: it frames whatever RequestQuery holds.
        /// </summary>
        public virtual string GetRequestXML()
        {
            return CreateMessage(RequestQuery);
        }

        #endregion VIRTUAL METHODS

        #region Parsers

        public bool StringToBool(string txt)
        {
            // Any nonzero integer counts as true, so 0 gives false and 1 or 2 give true. Text that
            // is not an integer makes int.Parse throw.
            return (int.Parse(txt) != 0) ? true : false;
        }
        public string BoolToString(bool value)
        {
            return value ? "1" : "0";
        }

        #endregion

        #region Objects
        /// <summary>
        /// Convert the data of an object to the correspondent XML
        /// </summary>
        /// <typeparam name="T">Object from the CaltetoDB</typeparam>
        /// <param name="myObject">Object with the data</param>
        /// <param name="myOldObject">Object with the old data</param>
        /// <param name="itemName">item name for a list</param>
        /// <returns>XML with the same structure as the CaltetoDB</returns>
        public string ObjectToXmlString<T>(T myObject, T myOldObject = default(T), string itemName = null)
        {
            string result = string.Empty;
            if (null != myObject)
            {
                string myObjectInXml = string.Empty;
                /// Define the types for the elements of the xml that should be empty
                Type tColl = typeof(ICollection<>);

                // Each public property is written by the first branch below whose type test
                // matches. The order matters, because List<string> also implements
                // ICollection<string> and must be caught before the general collection branch.
                foreach (var item in myObject.GetType().GetProperties())
                {
                    // isNull is set only for string properties, which are the only ones where an
                    // empty value is still written, as a self-closing element.
                    bool isNull = false;
                    Type myType = item.PropertyType;
                    // An XmlElement attribute gives the element name the server uses, e.g. "AutoKeyEdit.ROMCode".
                    string xmlName = (item.GetCustomAttribute(typeof(XmlElementAttribute), false) as XmlElementAttribute)?.ElementName ?? item.Name;
                    string newValue = string.Empty, OldValue = string.Empty;
                    if (myType == typeof(System.Boolean))
                    {
                        newValue = BoolToString((bool)item.GetValue(myObject));
                        if (null != myOldObject)
                            OldValue = BoolToString((bool)item.GetValue(myOldObject));
                    }
                    else if (myType == typeof(System.Int32))
                    {
                        newValue = item.GetValue(myObject).ToString();
                        if (null != myOldObject)
                            OldValue = item.GetValue(myOldObject).ToString();
                    }
                    else if (myType == typeof(System.DateTime))
                    {
                        DateTime aux = (DateTime)item.GetValue(myObject);
                        // A default DateTime leaves both texts empty, so it is never written.
                        // Otherwise the s format gives yyyy-MM-ddTHH:mm:ss, and an old default
                        // date still formats to a non-empty text that differs from the new one.
                        if (aux != default(DateTime))
                        {
                            newValue = aux.ToString("s");
                            if (null != myOldObject)
                            {
                                aux = (DateTime)item.GetValue(myOldObject);
                                OldValue = aux.ToString("s");
                            }
                        }
                    }
                    else if ((myType == typeof(Calteto.Enums.AppTypeMobile)) ||
                        (item.PropertyType == typeof(Enum)))
                    {
                        // This branch matches AppTypeMobile and properties declared as System.Enum
                        // itself, and writes the numeric value. Other enum property types don't
                        // pass this test.
                        newValue = ((int)item.GetValue(myObject)).ToString();
                        if (null != myOldObject)
                            OldValue = ((int)item.GetValue(myOldObject)).ToString();
                    }
                    else if (myType == typeof(List<string>))
                    {
                        // The list is written directly, without the old-value comparison. Each
                        // entry becomes an element named by the XmlArrayItem attribute, and a null
                        // or empty list writes nothing.
                        List<string> list = item.GetValue(myObject) as List<string>;
                        if (null != list)
                        {
                            string listXML = string.Empty;
                            var attrib = item.GetCustomAttribute(typeof(XmlArrayItemAttribute), false) as XmlArrayItemAttribute;
                            foreach (var l in list)
                            {
                                listXML += XmlElem(attrib.ElementName, System.Security.SecurityElement.Escape(l));
                            }
                            if (listXML != "")
                                myObjectInXml += XmlElem(xmlName, listXML);
                        }
                    }
                    // date is a period from the CaltetoDB
                    else if (myType == typeof(CaltetoDB.AccessPermissions.Period))
                    {
                        // Without an old object, the period is compared against a newly built
                        // Period, so only fields that differ from its initial values are written.
                        // The result is wrapped in an element named after the property.
                        CaltetoDB.AccessPermissions.Period period = new CaltetoDB.AccessPermissions.Period();
                        if (null != myOldObject)
                            period = item.GetValue(myOldObject) as CaltetoDB.AccessPermissions.Period;
                        myObjectInXml += ObjectToXmlString<CaltetoDB.AccessPermissions.Period>(item.GetValue(myObject) as CaltetoDB.AccessPermissions.Period, period, xmlName);
                    }
                    else if (myType.IsGenericType && tColl.IsAssignableFrom(myType.GetGenericTypeDefinition()) ||
                               myType.GetInterfaces().Any(x =>
                                    x.IsGenericType &&
                                    x.GetGenericTypeDefinition() == tColl))
                    {
                        // Collection properties need both XmlArray and XmlArrayItem attributes.
                        // Each element is written in full with no old copy, and an empty
                        // collection still gives a self-closing wrapper.
                        var attrib = item.GetCustomAttribute(typeof(XmlArrayAttribute), false) as XmlArrayAttribute;
                        string elementName = attrib.ElementName;
                        var attrib2 = item.GetCustomAttribute(typeof(XmlArrayItemAttribute), false) as XmlArrayItemAttribute;
                        string itemNameInList = attrib2.ElementName;
                        string actualElementXML = string.Empty;
                        var iList = item.GetValue(myObject) as IList;

                        foreach (var item2 in iList)
                        {
                            actualElementXML += ObjectToXmlString<object>(item2, null, itemNameInList);
                        }
                        myObjectInXml += XmlElem(elementName, actualElementXML, true);
                    }
                    // Otherwise it is a string
                    else
                    {
                        // ExtUserID's old value is never read, so a non-empty ExtUserID is written
                        // even when it is unchanged. A string cleared to empty differs from its
                        // old value and is written as a self-closing element.
                        isNull = true;
                        newValue = (string)item.GetValue(myObject);
                        if ((null != myOldObject) && (item.Name != "ExtUserID"))
                            OldValue = (string)item.GetValue(myOldObject);
                    }

                    // When there is an old object, only changed values are written. Example: old
                    // Enabled true and new false compare 1 against 0, so <Enabled>0</Enabled> is
                    // added, while two true values would skip the element.
                    if ((newValue != OldValue) || (null == myOldObject))
                    {
                        myObjectInXml += XmlElem(xmlName, System.Security.SecurityElement.Escape(newValue), isNull);
                    }
                }
                // Return the XML
                if (null != itemName)
                    result = XmlElem(itemName, myObjectInXml);
                else
                    result = XmlElem(myObject.GetType().Name, myObjectInXml);
            }
            // Example: a type Door with one string property Name set to A&B and no old object
            // gives <Door><Name>A&amp;B</Name></Door>. Passing an itemName replaces Door as the
            // outer element.
            return result;
        }
        /// <summary>
        /// Empty or null value: returns "" unless setNull, in which case it returns "&lt;elem
        /// /&gt;". The value is inserted as given, without escaping; callers escape plain text
        /// values before passing them, since the value may also be XML already built.
        /// </summary>
        public string XmlElem(string elem, string value, bool setNull = false)
        {
            string res = string.Empty;
            if (string.IsNullOrEmpty(value))
            {
                if (setNull)
                    res = "<" + elem + " />";
            }
            else
            {
                res = "<" + elem + ">" + value + "</" + elem + ">";
            }
            return res;
        }

        #endregion
    }
}
