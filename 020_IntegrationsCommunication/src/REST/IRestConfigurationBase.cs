/*
 * Holds the address, port and protocol of a REST endpoint and exposes them as a Uri through
 * GetUri.
 */
namespace IntegrationsCommunication.REST
{
    public interface IRestConfigurationBase
    {
        string IpAddress { get; set; }
        int Port { get; set; }
        string Protocol { get; set; }

        System.Uri GetUri();
    }
}
