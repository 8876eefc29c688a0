/*
 * Client-side request body whose service name is fixed at construction: OA-XML by default, a given
 * name, or subscriptionStart/subscriptionStop together with a subscription name.
 */
using System;
using System.Xml.Serialization;
using CalreVan.Request;

namespace CalreVan.Request.Client
{
    [Serializable]
    [XmlRoot("Body", Namespace = "")]
    public class OAPClientRequestBody : OAPBodyBase
    {
        public OAPClientRequestBody()
        {
            Service = "OA-XML";
        }

        public OAPClientRequestBody(string serviceName)
        {
            Service = serviceName;
        }

        /// <summary>
        /// Any state other than Start selects subscriptionStop.
        /// </summary>
        public OAPClientRequestBody(string subscriptionName, SubscriptionState s)
            : this(s == SubscriptionState.Start ? "subscriptionStart" : "subscriptionStop")
        {
            SubscriptionName = subscriptionName;
        }
        
        [XmlElement("UpdTime")]
        public int? UpdTime { get; set; }

        // OA-XML, subscriptionStart or subscriptionStop
        [XmlElement("Service")] 
        public string SubscriptionName { get; set; }

        /// <summary>
        /// -1 leaves UpdTime unchanged, which is null if it was never set; any other value, e.g.
        /// 30, is stored.
        /// </summary>
        public void SetUpdTime(int supervision = -1)
        {
            if (supervision != -1)
                UpdTime = supervision;
        }

        /// <summary>
        /// UpdTime is written only when it is set, and only for an addClient request.
        /// </summary>
        public bool ShouldSerializeUpdTime()
        {
            return UpdTime != null && Service == "addClient";
        }

        public bool ShouldSerializeSubscriptionName()
        {
            return !string.IsNullOrEmpty(SubscriptionName);
        }


    }
}
