using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quasaren.Pos
{
    /// <summary>
    /// One detection that a video-analytics engine sends to a POS source as JSON: the object and
    /// its type, the channel, a value, the time and a photo (base64).
    /// </summary>
    public class AnalyticsPacket
    {
        public object ObjectID { get; set; }
        public object Type { get; set; }
        public object ChannelNumber { get; set; }
        public object Value { get; set; }
        public DateTime Timestamp { get; set; }
        public string Photo { get; set; }

        /// <summary>
        /// The packets of a message that holds one JSON object or an array of them; null when
        /// the message is not JSON.
        /// </summary>
        public static List<AnalyticsPacket> CreateAnalyticsPacketsFromJsonString(string json)
        {
            try
            {
                JToken token = JToken.Parse(json);
                if (token is JArray)
                    return token.ToObject<List<AnalyticsPacket>>();
                return new List<AnalyticsPacket> { token.ToObject<AnalyticsPacket>() };
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// The message without its photos, as it is kept in the database; the message itself when
        /// it is not JSON.
        /// </summary>
        public static string CutOffPhotoData(string json)
        {
            try
            {
                JToken token = JToken.Parse(json);
                foreach (JObject packet in token is JArray ? (IEnumerable<JObject>)token.Children<JObject>() : new[] { (JObject)token })
                    foreach (JProperty photo in new List<JProperty>(packet.Properties()))
                        if (string.Equals(photo.Name, nameof(Photo), StringComparison.OrdinalIgnoreCase))
                            photo.Remove();
                return token.ToString(Formatting.None);
            }
            catch (Exception)
            {
                return json;
            }
        }
    }
}
