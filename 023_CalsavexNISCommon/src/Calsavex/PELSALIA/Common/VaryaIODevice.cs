/*
 * Holds the address, port and protocol settings of an I/O device, plus its input and output lists.
 * It is either filled from a JSON device description or built empty through the parameterless
 * constructor. The community string is kept only in encrypted form in CommunityString. Callers
 * read and write the plain text through DecryptedCommunityString, which runs SimpleEncryptor on
 * every access.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable()]
    public class VaryaIODevice : System.IComparable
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
        /// A null or empty value on either side maps to an empty string. Any exception during
        /// encryption or decryption also gives an empty string, so a stored value that cannot be
        /// decrypted reads as if none were set.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public string DecryptedCommunityString
        {
            get
            {
                if (String.IsNullOrEmpty(CommunityString))
                    return "";
                try
                {
                    return (string)Seldelor.Utilities.SimpleEncryptor.DecryptFromString(CommunityString);
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                if (String.IsNullOrEmpty(value))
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

        public List<VaryaIODeviceInput> Inputs { get; set; }

        public List<VaryaIODeviceOutput> Outputs { get; set; }

        public VaryaIODevice()
        {

        }

        /// <summary>
        /// Copies each JSON field one to one. Ip and ExternIp are stored through ToString, so both
        /// must be non-null, or the constructor throws.
        /// </summary>
        public VaryaIODevice(VaryaJSONIodevice jsonIODevice)
        {
            // On a new object these lists are always null here, so a device built from JSON starts
            // with empty lists. The parameterless constructor leaves both lists null.
            if (Inputs == null)
            {
                Inputs = new List<VaryaIODeviceInput>();
            }

            if (Outputs == null)
            {
                Outputs = new List<VaryaIODeviceOutput>();
            }

            DeviceId = jsonIODevice.Id;
            DeviceType = jsonIODevice.DeviceType;
            DeviceSerialNumber = jsonIODevice.SerialNumber;
            DeviceAccessCode = jsonIODevice.DeviceAccessCode;
            DeviceIP = jsonIODevice.Ip.ToString();
            DevicePort = jsonIODevice.Port;
            ExternDeviceIP = jsonIODevice.ExternIp.ToString();
            ExternDevicePort = jsonIODevice.ExternPort;
            NetworkProtocol = jsonIODevice.NetworkProtocol;
            ApplicationProtocol = jsonIODevice.ApplicationProtocol;
            ProtocolVrsion = jsonIODevice.ProtocolVersion;
            Bypass = jsonIODevice.Bypass;
            // Assigned through the converting property, so the plain JSON value is encrypted
            // before it is stored in CommunityString.
            DecryptedCommunityString = jsonIODevice.CommunityString;
        }

        public int CompareTo(object obj)
        {
            return 1;
        }
    }
}
