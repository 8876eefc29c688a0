using Quasaren.Common.Enums;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace Quasaren.Common.Base.Devices
{
    /// <summary>
    /// Data about found device.
    /// </summary>
    public class DeviceFound
    {
        /// <summary>
        /// Serial number of device.
        /// </summary>
        private string serial;
        /// <summary>
        /// MAC address of device.
        /// </summary>
        private string macaddress;
        /// <summary>
        /// IP-address of device.
        /// </summary>
        System.Net.IPAddress address;
        /// <summary>
        /// Device name.
        /// </summary>
        private string name;
        /// <summary>
        /// Channel amount of device.
        /// </summary>
        private int channels;
        /// <summary>
        /// Device type.
        /// </summary>
        private DeviceType devType;
        /// <summary>
        /// Firmware version.
        /// </summary>
        private string firmwareVersion;
        /// <summary>
        /// Hardware version.
        /// </summary>
        private string hardwareVersion;
        /// <summary>
        /// Port number of device.
        /// </summary>
        private int port;
        /// <summary>
        /// Detected status.
        /// </summary>
        private DetectigState state;



        /// <summary>
        /// Backs both DHCP and Dhcp, so setting one changes the other.
        /// </summary>
        private string dhcp;
        private char whatcam;

        private bool check;

        private string model;
        private string proj;

        private string ip_string;

        private string mask;


        private string dyna_original_name;
        private IPAddressComparer ip_comparer;
        private string quasaren_www_port;
        private string gate;
        private string dns;

        private byte[] searchPacket;
        private ulong devULL;

        /// <summary>
        /// Object creates. 
        /// </summary>
        public DeviceFound()
        {
        }

        /// <summary>
        /// Object creates. 
        /// </summary>
        /// <param name="address">Device ip-address</param>
        public DeviceFound(IPAddress address)
        {
            // Only this constructor sets IP_comparer. The parameterless one leaves Address and
            // IP_comparer null, and assigning Address later does not update IP_comparer.
            this.address = address;
            this.IP_comparer = new IPAddressComparer(address);
        }

        private string user;
        public string User { get { return user; } set { user = value; } }

        private string password;
        public string Password { get { return password; } set { password = value; } }

        private bool isPtz;
        public bool IsPtz { get { return isPtz; } set { isPtz = value; } }

        public IPAddressComparer IP_comparer { get { return ip_comparer; } set { ip_comparer = value; } }

        public byte[] SearchPacket { get { return this.searchPacket; } set { this.searchPacket = value; } }

        public string Serial { get { return serial; } set { serial = value; } }

        public string Dyna_original_name { get { return dyna_original_name; } set { dyna_original_name = value; } }
        public string Gate { get { return gate; } set { gate = value; } }
        public string Dns { get { return dns; } set { dns = value; } }

        public int WWW_Port
        {
            get
            {
                // Falls back to 80 when QUASAREN_WWW_Port is null, empty or not an integer: "8080"
                // gives 8080, "http" gives 80.
                int obj;
                if (int.TryParse(QUASAREN_WWW_Port, out obj))
                    return obj;
                return 80;
            }
        }

        public string QUASAREN_WWW_Port { get { return quasaren_www_port; } set { quasaren_www_port = value; } }

        /// <summary>
        /// Device model.
        /// </summary>
        public string Model { get { return model; } set { model = value; } }

        public string Mask { get { return mask; } set { mask = value; } }

        public string Proj { get { return proj; } set { proj = value; } }

        public bool Selected { get { return check; } set { check = value; } }

        /// <summary>
        /// MAC address of device in format xx-xx-xx-xx-xx-xx.
        /// </summary>
        public string MacAddress
        {
            get
            {
                return macaddress;
            }
            set
            {
                // Null or empty is ignored and the previous value is kept. Any other string is
                // normalised, and one that is not a valid MAC stores null.
                if (!String.IsNullOrEmpty(value))
                    macaddress = UnifyMacString(value);
            }
        }

        /// <summary>
        /// DHCP. 
        /// <b>0</b> - Use of DHCP is prohibited.
        /// <b>non-zero</b> - allowed.
        /// </summary>
        public string DHCP { get { return this.dhcp; } set { this.dhcp = value; } }

        /// <summary>
        /// Camera type.
        /// </summary>
        public char WHATCAM { get { return whatcam; } set { whatcam = value; } }

        /// <summary>
        /// Kept apart from Address; neither setter updates the other.
        /// </summary>
        public string IP_address_string { get { return ip_string; } set { ip_string = value; } }

        /// <summary>
        /// Detected status.
        /// </summary>
        public DetectigState State { get { return state; } set { state = value; } }

        /// <summary>
        /// IP-address of device.
        /// </summary>
        public System.Net.IPAddress Address { get { return address; } set { address = value; } }

        /// <summary>
        /// Device name.
        /// </summary>
        public string Name { get { return name; } set { name = value; } }

        /// <summary>
        /// Channel amount of device.
        /// </summary>
        public int Channels { get { return channels; } set { channels = value; } }

        /// <summary>
        /// Device type.
        /// </summary>
        public DeviceType DevType
        {
            get
            {
                return devType;
            }
            set
            {
                if (devType != value)
                {
                    this.devType = value;
                }
            }
        }

        /// <summary>
        /// Firmware version.
        /// </summary>
        public string FirmwareVersion { get { return firmwareVersion; } set { firmwareVersion = value; } }

        /// <summary>
        /// Hardware version.
        /// </summary>
        public string HardwareVersion { get { return hardwareVersion; } set { hardwareVersion = value; } }

        /// <summary>
        /// Device port number.
        /// </summary>
        public int Port { get { return this.port; } set { this.port = value; } }

        /// <summary>
        /// DHCP Flag.
        /// <b>0</b> - Use of DHCP is prohibited.
        /// <b>non-zero</b> - allowed.
        /// </summary>
        public string Dhcp { get { return dhcp; } set { dhcp = value; } }

        /// <summary>
        /// Converts the device value of the current object includes information about the device (IP-address, MAC-address).
        /// </summary>
        /// <returns>A device server representation string containing the values</returns>
        public override string ToString()
        {
            // A null name or MAC prints as empty text.
            return string.Format("{0}, IP={1}, {2}, {3}", name, this.Address, this.State, this.MacAddress);
        }

        public ulong DevULL { get => this.devULL; set => this.devULL = value; }

        public string DeviceId { get; set; }


        public string SlaveAddress { get; set; }


        public bool? IsActivated { get; set; }

        public string GetFullModelName()
        {
            string typeName = DeviceTypeSupported.GetTypeDeviceName(this.DevType);
            // Model is appended in brackets unless it is empty or already contained in the type
            // name (case-sensitive).
            if ((!String.IsNullOrEmpty(this.Model)) && !typeName.Contains(this.Model))
                return typeName + " [" + this.Model + "]";
            return typeName;
        }

        private static string UnifyMacString(string mac)
        {
            try
            {
                if (mac != null)
                {

                    // Trimmed, with colons turned into dashes and letters upper-cased, because
                    // PhysicalAddress.Parse in .NET Framework accepts only upper-case hex with
                    // dash separators. "aa:bb:cc:dd:ee:ff" becomes "AA-BB-CC-DD-EE-FF".
                    string mac0 = mac.Trim();
                    mac0 = mac0.Replace(':', '-').ToUpper();
                    PhysicalAddress pAddr = PhysicalAddress.Parse(mac0);
                    // Returns the normalised text, not pAddr.ToString(), so separators stay as
                    // given: "aabbccddeeff" becomes "AABBCCDDEEFF", still without dashes.
                    if (pAddr != null)
                        return mac0;
                }
            }
            catch
            {

            }
            // Any parse failure ends up here and yields null.
            return null;
        }
    }
}
