/*
 * Round-trips an object through DataContractSerializer as indented XML text with no declaration.
 * Deserialize<T> reads back what Serialize<T> writes for the same T.
 */
namespace Utilities.Serializers
{
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml;

    public static class XmlStringSerializer
    {
        public static string Serialize<T>(T @object)
        {
            StringBuilder stringBuilder = new StringBuilder();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            settings.Indent = true;

            DataContractSerializer dataContractSerializer = new DataContractSerializer(typeof(T));
            // The writer is disposed before ToString runs, so all buffered output reaches the
            // builder.
            using (XmlWriter xmlWriter = XmlWriter.Create(stringBuilder, settings))
                dataContractSerializer.WriteObject(xmlWriter, @object);

            return stringBuilder.ToString();
        }

        public static T Deserialize<T>(string xml)
        {
            // The text is re-encoded as UTF-8, which the reader assumes when no declaration names
            // an encoding.
            using (MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                DataContractSerializer dataContractSerializer = new DataContractSerializer(typeof(T));
                return (T)dataContractSerializer.ReadObject(memoryStream);
            }
        }
    }
}
