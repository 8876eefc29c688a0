using System.Text.RegularExpressions;

namespace IntegrationsCommunication.REST.Serialization
{
    /// <summary>
    /// kantech start SDK return xml which has values separated by comas. replacing SomeProp=SomeVal1, somesVal2 keypad
    /// RestSharp XMLDeserializer doesn't like it
    /// <see href="https://github.com/restsharp/RestSharp.Serializers.Newtonsoft.Json"/>
    /// <see href="https://github.com/restsharp/RestSharp/pull/318"/>
    /// </summary>
    public class XmlCleaner : IXmlCleaner
    {
        /// <summary>
        /// Removes every element whose text is a comma-space list of words, with its leading
        /// whitespace. For example, "&lt;Mode&gt;A, B&lt;/Mode&gt;" disappears entirely, so that
        /// property stays unset after deserializing.
        /// </summary>
        public string RemoveComaSeparatedEnums(string xml)
        {
            return Regex.Replace(
                xml,
                @"\s*<(\w+)>(?:\w+, )+\w+<\/\1>",
                string.Empty);
        }
    }
}
