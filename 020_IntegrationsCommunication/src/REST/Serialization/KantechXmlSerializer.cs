/*
 * Serializes an object to XML with System.Xml.Serialization.XmlSerializer built for its runtime
 * type; RootElement, Namespace and DateFormat can be set but are not used.
 */
using System;
using RestSharp;
using System.IO;
using System.Xml.Serialization;
namespace IntegrationsCommunication.REST.Serialization
{
    public class KantechXmlSerializer : RestSharp.Serializers.ISerializer, RestSharp.Serialization.Xml.IXmlSerializer
    {
        public string ContentType { get; set;}
    public string RootElement { get; set;}

    public string Namespace { get; set;}
    public string DateFormat { get; set;}

    public string Serialize(object ob)
        {
            string xml = "";
            try
            {
                // The serializer is built from ob.GetType(), so ob must not be null, and a derived
                // instance is serialized as its own type.
                var serializer = new XmlSerializer(ob.GetType());
                // Create a stream to serialize the object to.  
                using (var sw = new System.IO.StringWriter())
                {

                    // Serialize the object to the stream.  
                    serializer.Serialize(sw, ob);
                    // Because the output goes to a StringWriter, the XML declaration names utf-16
                    // as the encoding.
                    xml = sw.ToString();
                }
            }
            catch(Exception ex)
            {

                throw ex;
            }
           return xml;

        }
		
    }
}
