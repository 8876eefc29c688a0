/*
 * Deserializes XML responses by target type. A fixed list of types goes straight through
 * System.Xml.Serialization, and anything else goes through a new RestSharp XmlDeserializer after
 * comma-separated enum elements are stripped. Unlike KantechXmlDeserializer, it has no fault or
 * friendly-error routing, no boolean case fix and no reader settings. Exceptions are rethrown to
 * the caller.
 */
using IntegrationsCommunication.REST.KantechCommunication;
using IntegrationsCommunication.REST.KantechCommunication.XmlElements;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.IO;
using System.Xml.Serialization;
using Utilities;
using Kantech.SmartLinkSDK;
using System.Collections.Generic;
using System.Text;
namespace IntegrationsCommunication.REST.Serialization
{
    /// <summary>
    /// https://github.com/restsharp/RestSharp/issues/517
    /// https://github.com/restsharp/RestSharp/pull/507
    /// https://github.com/restsharp/RestSharp/pull/512
    /// https://github.com/restsharp/RestSharp/pull/493
    /// https://github.com/dotnet/corefx/issues/11315
    /// https://github.com/dotnet/corefx/pull/21855
    /// </summary>
    class TestDeserializer : IDeserializer
    {
        public string RootElement { get; set; }

        public string Namespace { get; set; }

        public string DateFormat { get; set; }

        public T Deserialize<T>(IRestResponse response)
        {
            try
            {
                if (IsTypeForDefaultSerializer<T>())
                    return DeserializeWithDefaultMicrosoft<T>(response.Content);
                return DeserializeWithRestSharp<T>(response);
            }
            catch (Exception ex)
            {
                LogError(response.Content, ex);
                throw ex;
            }
        }

        /// <summary>
        /// The match is on the exact type, so List&lt;LightComponent&lt;Door&gt;&gt; qualifies but
        /// a List of a type derived from Door does not.
        /// </summary>
        private static bool IsTypeForDefaultSerializer<T>()
        {
            return typeof(T) == typeof(SmartLinkDataTable) || typeof(T) == typeof(SmartLinkDataRow) ||
                typeof(T) == typeof(List<LightComponent<Door>>) || typeof(T) == typeof(List<KantechCommunication.Components.LightComponentOfDoor>)
                || typeof(T) == typeof(int) || typeof(T) == typeof(KantechCommunication.XmlElements.Card);
        }

        private static void LogError(string xml, Exception ex)
        {
            var sb = new StringBuilder("Xml deserialization error");
            sb.AppendLine(xml);
        }
        /// <summary>
        /// The new XmlDeserializer starts with default settings, so this instance's RootElement,
        /// Namespace and DateFormat never reach it. The cleaned text replaces Content in the
        /// caller's response object.
        /// </summary>
        private static T DeserializeWithRestSharp<T>(IRestResponse response)
        {
            var deserialiser = new XmlDeserializer();
            response.Content = new XmlCleaner().RemoveComaSeparatedEnums(response.Content);
            return deserialiser.Deserialize<T>(response);
        }

        /// <summary>
        /// Public and static, so it can be fed a raw XML string directly. Its bool values must
        /// already be lowercase true or false, or 1 or 0, for XmlSerializer to read them.
        /// </summary>
        public static T DeserializeWithDefaultMicrosoft<T>(string xml)
        {
            using (TextReader reader = new StringReader((xml)))
            {
                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
