/*
 * Extends RestSharp's JSON serializer with a settable ContentType and a Serialize overload that
 * returns nothing to its caller.
 */
using RestSharp.Serializers;

namespace IntegrationsCommunication.REST.Serialization
{
    public class JsonSerializer : RestSharp.Serialization.Json.JsonSerializer
    {
       
        public string ContentType { get; set; }

        public void Serialize(object ob)
        {
            base.Serialize(ob);
        }

    }
}
