/*
 * Turns Kantech SDK XML responses into objects by choosing a route from the target type, and
 * serializes outgoing objects through RestSharp's XML serializer. Error bodies are checked first:
 * a standard fault or a friendly error-code text is deserialized only when the caller asks for
 * that exact error type, and any other type gets default(T). Types on a fixed list go through
 * System.Xml.Serialization. All other types go through RestSharp's XmlDeserializer after
 * XmlCleaner strips comma-separated enum elements. Any failure is logged with the response details
 * and a body excerpt of at most 200 characters, then rethrown.
 */
using System;
using RestSharp;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Xml;
using System.Linq;
using IntegrationsCommunication.REST.KantechCommunication.XmlElements;
using IntegrationsCommunication.REST.KantechCommunication;
using IntegrationsCommunication.REST.KantechCommunication.Components;
using Utilities;
using Kantech.SmartLinkSDK;
using System.Collections.Generic;
namespace IntegrationsCommunication.REST.Serialization
{
    /* * https://github.com/restsharp/RestSharp/issues/517
     * https://github.com/restsharp/RestSharp/pull/507
     * https://github.com/restsharp/RestSharp/pull/512
     * https://github.com/restsharp/RestSharp/pull/493
     * https://github.com/dotnet/corefx/issues/11315
     * https://github.com/dotnet/corefx/pull/21855
     */
    public class KantechXmlDeserializer : RestSharp.Deserializers.XmlDeserializer, RestSharp.Serializers.ISerializer
    {
        public string ContentType { get; set; }

        public override T Deserialize<T>(IRestResponse response)
        {
            try
            {
                // These checks come before the normal routes, so a caller asking for ordinary data
                // gets null (for reference types) on an error body. The caller can then call
                // Deserialize again with the error type to read it.
                if (KantechHelper.IsStandardFaultError(response.Content))
                {
                    if (typeof(T) == typeof(KantechRestStandardFaultException))
                    {
                        return DeserializeWithDefaultMicrosoft<T>("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + response.Content);
                    }
                    return default(T);
                }
                if (KantechHelper.IsFriendlyErrorCodeText(response.Content))
                {
                    if (typeof(T) == typeof(KantechXmlFriendlyErrorCodeText))
                    {
                        return DeserializeWithRestSharp<T>(response);
                    }
                    return default(T);
                }
                // The match is on the exact type, so a subclass or a List with a different element
                // type falls through to RestSharp.
                if (IsTypeForDefaultSerializer<T>())
                {
                    return DeserializeWithDefaultMicrosoft<T>(response.Content);
                }
                return DeserializeWithRestSharp<T>(response);
            }
            catch (Exception ex)
            {
                LogError(response.Content, ex, response);
                throw ex;
            }
        }
        private string GetResponseDetails(IRestResponse resp)
        {
            // Each null field is printed as the word null, so the format never gets an empty
            // argument. A null response, as Serialize passes, yields only " Response is null".
            if (resp == null) return " Response is null";
            return string.Format("ErrorMessage: {0} Server: {1} Content: {2} ContentEncoding: {3} ContentType: {4} " +
                                                      "StatusDescription: {5} StatusCode: {6} ResponseUri: {7}",
                resp.ErrorMessage == null ? " null " : resp.ErrorMessage,
                resp.Server == null ? " null " : resp.Server,
                resp.Content == null ? " null " : resp.Content,
                resp.ContentEncoding == null ? " null " : resp.ContentEncoding,
                resp.ContentType == null ? " null " : resp.ContentType,
                resp.StatusDescription == null ? "null" : resp.StatusDescription,
                resp.StatusCode.ToString(),
                resp.ResponseUri == null ? "null" : resp.ResponseUri.AbsoluteUri);
        }

        private bool IsTypeForDefaultSerializer<T>()
        {
            return typeof(T) == typeof(SmartLinkDataTable) || typeof(T) == typeof(SmartLinkDataRow) ||
                   typeof(T) == typeof(List<LightComponent<Door>>) || typeof(T) == typeof(List<LightComponentOfDoor>) ||
                   typeof(T) == typeof(int) || typeof(T) == typeof(KantechCommunication.XmlElements.Card);
        }

        private void LogError(string xml, Exception ex, IRestResponse r)
        {
            string Details = GetResponseDetails(r);

            string custContent = "";
            // Keeps log entries short: a 5000-character body logs its first 200 characters, and a
            // 150-character body logs in full.
            if (xml.Length > 200)
                custContent = new string(xml.Take(200).ToArray());
            else custContent = xml;
            string er = "KantechRest deserialization: " + ex.Message + " " + Details + " XML " + custContent;
            LogsTools.AddErrorToFileWithInnerExceptions(er , ex);
        }
        private T DeserializeWithRestSharp<T>(IRestResponse response)
        {
            // The cleaned text is written back into the response, so the caller's object keeps it
            // afterwards. An element such as <Mode>Locked, Alarm</Mode> is removed together with
            // the whitespace before it, which leaves that property at its default.
            response.Content = new XmlCleaner().RemoveComaSeparatedEnums(response.Content);
            return base.Deserialize<T>(response);
        }

        private T DeserializeWithDefaultMicrosoft<T>(string xml)
        {
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            // XmlSerializer reads bool values only as lowercase true or false (or 1 and 0), so
            // capitalised booleans are lowered first. The replacement runs as plain text over the
            // whole document.
            using (TextReader textReader = new StringReader((xml.Replace("False", "false")).Replace("True", "true")))
            {
                using (XmlTextReader xmlTextReader = new XmlTextReader(textReader))
                {
                    // Namespace processing is switched off, so element names are read as written
                    // without namespace resolution.
                    xmlTextReader.Namespaces = false;
                    // With no resolver, references in the document to external resources are not
                    // fetched.
                    xmlTextReader.XmlResolver = null;
                    var serializer = new XmlSerializer(typeof(T));

                    // These handlers are empty, so unknown attributes, elements and nodes are
                    // skipped without raising an error.
                    serializer.UnknownAttribute += Attrib;
                    serializer.UnknownElement += Elem;
                    serializer.UnknownNode += node;
                    serializer.UnreferencedObject += unrefferenced;
                    var t = (T)serializer.Deserialize(xmlTextReader);
                    // Elapsed time is printed only when the XML contains a <Card> element.
                    if (xml.Contains("<Card>"))
                    {
                        Console.WriteLine("Deserializer card " + stopwatch.ElapsedMilliseconds.ToString());
                        stopwatch.Stop();
                    }
                    return t;
                }
            }
        }

        private void unrefferenced(object sender, UnreferencedObjectEventArgs e)
        {

        }

        private void node(object sender, XmlNodeEventArgs e)
        {

        }

        private void Elem(object sender, XmlElementEventArgs e)
        {

        }

        private void Attrib(object sender, XmlAttributeEventArgs e)
        {

        }

        /// <summary>
        /// Uses RestSharp's XmlSerializer with its defaults and ignores this instance's
        /// ContentType. Because no response exists here, a failure is logged with " Response is
        /// null" as its details.
        /// </summary>
        public string Serialize(object obj)
        {
            string xml = "";
            try
            {
                xml = new RestSharp.Serializers.XmlSerializer().Serialize(obj);
            }
            catch (Exception ex)
            {
                LogError("", ex, null);
                throw ex;
            }
            return xml;
        }

    }
}
