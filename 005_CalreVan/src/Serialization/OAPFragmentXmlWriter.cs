using System.IO;
using System.Text;
using System.Xml;

namespace CalreVan.Serialization
{
    /// <summary>
    /// For properly generating XML without '<?xml version="1.0" encoding="UTF-8"?>'
    /// 
    /// If used with OAPXmlWriter will use XmlWriterSettings.ConformanceLevel.Fragment instead of Document.
    /// Used for Unit testing where XML fragment are generated dynamically and then parse from/to Objects
    /// </summary>
    public class OAPFragmentXmlWriter : OAPXmlWriter
    {
        public OAPFragmentXmlWriter(TextWriter w) : base(w)
        {
            // Fragment conformance allows writing without an XML declaration; the UTF-8 encoding
            // omits the byte order mark.
            this.xmlWriter = XmlWriter.Create(w, new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(false),
                ConformanceLevel = ConformanceLevel.Fragment,
                Indent = true,
                IndentChars = "",
                NewLineChars = "\n",
            });
            // Indent is on with empty IndentChars, so elements are written one per line with no
            // leading spaces.
            this.IndentChar = '\n';
            this.Indentation = 0;
        }
        public OAPFragmentXmlWriter(Stream w, Encoding encoding) : base(w, encoding)
        {
            xmlWriter = XmlWriter.Create(w, new XmlWriterSettings
            {
                Encoding = encoding,
                ConformanceLevel = ConformanceLevel.Fragment,
                NewLineChars = "\n",
                Indent = true,
                IndentChars = "",
            });
            IndentChar = '\n';
            Indentation = 0;
        }

        /// <summary>
        /// Left empty so no XML declaration is emitted.
        /// </summary>
        public override void WriteStartDocument()
        {

        }
    }
}
