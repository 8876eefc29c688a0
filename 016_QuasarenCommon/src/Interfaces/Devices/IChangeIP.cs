/*
 * Declares one call that passes a whole network and identity update as flat arguments. Each
 * boolean set flag comes just before the values grouped with it: setIP with ip and mask, setDHCP
 * with NewDHCP and DHCP, and setPort with httpPort.
 */
namespace Quasaren.Common.Interfaces.Devices
{
    public interface IChangeIP
    {
        void ChangeIP(string mac, bool setIP, string ip, string mask, bool setGate, string gate, bool setDHCP, bool NewDHCP, string DHCP, bool setDNS, string DNS, string DNS2, string model,  string proj, string name, string trigport, string slaveIP, string setLogin, string setPassword, bool setPort, string httpPort, string serial, string oldIP, ulong DevULL, char WHATCAM, string DeviceId);
    }
}
