/*
 * Holds the connection settings of one IO device together with its input and output lists. The
 * settings are copied from an ObvariaJSONIodevice, or filled in by a serializer through the
 * parameterless constructor. The SNMP community string is stored only in encrypted form in
 * CommunityString, and DecryptedCommunityString converts to and from plain text on each access.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ObvariaIODevice : IComparable
    {
        public int DeviceId { get; set; }
        public int DeviceType { get; set; }
        public string DeviceSerialNumber { get; set; }
        public string DeviceAccessCode { get; set; }
        public string DeviceIP { get; set; }
        public int DevicePort { get; set; }
        public string ExternDeviceIP { get; set; }
        public int ExternDevicePort { get; set; }
        public int NetworkProtocol { get; set; }
        public int ApplicationProtocol { get; set; }
        public int ProtocolVrsion { get; set; }
        public int Bypass { get; set; }
        public string CommunityString { get; set; }
        /// <summary>
        /// Not serialized: it reads and writes CommunityString, so only the encrypted value is
        /// stored. Null or empty input gives an empty string, and any failure inside
        /// SimpleEncryptor also yields an empty string instead of an exception.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string DecryptedCommunityString
        {
            get
            {
                if (string.IsNullOrEmpty(CommunityString))
                    return "";

                try
                {
                    return Seldelor.Utilities.SimpleEncryptor.DecryptFromString(CommunityString);
                }
                catch
                {
                    return "";
                }
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    CommunityString = "";
                    return;
                }

                try
                {
                    CommunityString = Seldelor.Utilities.SimpleEncryptor.EncryptToString(value);
                }
                catch
                {
                    CommunityString = "";
                }
            }
        }
        public List<ObvariaIODeviceInput> Inputs { get; set; }
        public List<ObvariaIODeviceOutput> Outputs { get; set; }

        /// <summary>
        /// Leaves Inputs and Outputs null.
        /// </summary>
        public ObvariaIODevice()
        {
        }

        public ObvariaIODevice(ObvariaJSONIodevice jsonIODevice)
        {
            // Both lists are still null at this point, so this constructor always creates empty
            // ones.
            if (Inputs == null)
            {
                Inputs = new List<ObvariaIODeviceInput>();
            }

            if (Outputs == null)
            {
                Outputs = new List<ObvariaIODeviceOutput>();
            }

            DeviceId = jsonIODevice.Id;
            DeviceType = jsonIODevice.DeviceType;
            DeviceSerialNumber = jsonIODevice.SerialNumber;
            DeviceAccessCode = jsonIODevice.DeviceAccessCode;
            // A null Ip or ExternIp makes ToString throw, so both must be set in the JSON object.
            DeviceIP = jsonIODevice.Ip.ToString();
            DevicePort = jsonIODevice.Port;
            ExternDeviceIP = jsonIODevice.ExternIp.ToString();
            ExternDevicePort = jsonIODevice.ExternPort;
            NetworkProtocol = jsonIODevice.NetworkProtocol;
            ApplicationProtocol = jsonIODevice.ApplicationProtocol;
            ProtocolVrsion = jsonIODevice.ProtocolVersion;
            Bypass = jsonIODevice.Bypass;
            // Goes through the setter, so the plain community string from JSON ends up stored
            // encrypted in CommunityString.
            DecryptedCommunityString = jsonIODevice.CommunityString;
        }

        public int CompareTo(object obj)
        {
            // Returns 1 for any argument, so every device compares as greater than obj.
            return 1;
        }
    }
}
