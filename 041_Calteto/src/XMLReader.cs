/*
 * Parses a reply string with LoadXml, which throws XmlException on malformed text, and passes the
 * root's last child to msg.SetXML.
 */
using System.IO.Ports;
using System.Xml;
using Calteto.Messages;

namespace Calteto
{
    public class XMLReader
    {
        XmlDocument doc;
     
        public XMLReader()
        {
            doc = new XmlDocument();
        }
        
        public void Read(string xml, ref Msg msg)
        {
            doc.LoadXml(xml);
            var nameMessage = doc.DocumentElement.FirstChild;
            msg.SetXML(doc.DocumentElement.LastChild);
        }
    }
}
