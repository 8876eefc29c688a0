/*
 * Holds the host settings for a REST endpoint and builds its base Uri; only IpAddress, Port and
 * Protocol feed GetUri.
 */
using System;
using RestSharp;
namespace IntegrationsCommunication.REST.Saik
{
    public class SaikBaseRestParam:IRestConfigurationBase
    {
        public SaikBaseRestParam()
        {

        }
        public SaikBaseRestParam(string ip,int port, string protocol = "http")
        {
            this.IpAddress = ip;
            this.Port = port;
            this.Protocol = protocol;
        }

        public SaikBaseRestParam(string ip, string protocol = "http")
        {
            this.IpAddress = ip;
            // -1 marks "no port", so GetUri leaves the port out.
            this.Port = -1;
            this.Protocol = protocol;
        }

        public Uri GetUri()
        {
            if (Port > 0)
            {
               return new Uri(string.Format("{0}://{1}:{2}/", Protocol, IpAddress, Port));
            }
            else
            {
               return new Uri(string.Format("{0}://{1}", Protocol, IpAddress));
            }
        }
        public string IpAddress { get; set; }
        public int Timeout { get; set; }
        public int Port { get; set; }
        public string Protocol{get; set; }

        public string Login { get; set; }
        public string Password { get; set; }

    }
}
