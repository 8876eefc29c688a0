using System.IO;
using System.Text;
using System.Xml;

namespace CalreVan.Serialization
{
    /// <summary>
    /// Writer for OAP messages: the XML is written without the '&lt;?xml ...?&gt;' declaration,
    /// through the inner xmlWriter that derived writers may replace with their own settings.
    /// </summary>
    public class OAPXmlWriter : XmlWriter
    {
        protected XmlWriter xmlWriter;

        public OAPXmlWriter(TextWriter w)
        {
            xmlWriter = XmlWriter.Create(w, new XmlWriterSettings { OmitXmlDeclaration = true });
        }

        public OAPXmlWriter(Stream w, Encoding encoding)
        {
            xmlWriter = XmlWriter.Create(w, new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = encoding });
        }

        /// <summary>
        /// Character and count of the indentation, kept for writers that set them.
        /// </summary>
        public char IndentChar { get; set; }
        public int Indentation { get; set; }

        public override WriteState WriteState => xmlWriter.WriteState;
        public override void Flush() => xmlWriter.Flush();
        public override string LookupPrefix(string ns) => xmlWriter.LookupPrefix(ns);
        public override void WriteBase64(byte[] buffer, int index, int count) => xmlWriter.WriteBase64(buffer, index, count);
        public override void WriteCData(string text) => xmlWriter.WriteCData(text);
        public override void WriteCharEntity(char ch) => xmlWriter.WriteCharEntity(ch);
        public override void WriteChars(char[] buffer, int index, int count) => xmlWriter.WriteChars(buffer, index, count);
        public override void WriteComment(string text) => xmlWriter.WriteComment(text);
        public override void WriteDocType(string name, string pubid, string sysid, string subset) => xmlWriter.WriteDocType(name, pubid, sysid, subset);
        public override void WriteEndAttribute() => xmlWriter.WriteEndAttribute();
        public override void WriteEndDocument() => xmlWriter.WriteEndDocument();
        public override void WriteEndElement() => xmlWriter.WriteEndElement();
        public override void WriteEntityRef(string name) => xmlWriter.WriteEntityRef(name);
        public override void WriteFullEndElement() => xmlWriter.WriteFullEndElement();
        public override void WriteProcessingInstruction(string name, string text) => xmlWriter.WriteProcessingInstruction(name, text);
        public override void WriteRaw(char[] buffer, int index, int count) => xmlWriter.WriteRaw(buffer, index, count);
        public override void WriteRaw(string data) => xmlWriter.WriteRaw(data);
        public override void WriteStartAttribute(string prefix, string localName, string ns) => xmlWriter.WriteStartAttribute(prefix, localName, ns);
        public override void WriteStartDocument() => xmlWriter.WriteStartDocument();
        public override void WriteStartDocument(bool standalone) => WriteStartDocument();
        public override void WriteStartElement(string prefix, string localName, string ns) => xmlWriter.WriteStartElement(prefix, localName, ns);
        public override void WriteString(string text) => xmlWriter.WriteString(text);
        public override void WriteSurrogateCharEntity(char lowChar, char highChar) => xmlWriter.WriteSurrogateCharEntity(lowChar, highChar);
        public override void WriteWhitespace(string ws) => xmlWriter.WriteWhitespace(ws);
    }
}
