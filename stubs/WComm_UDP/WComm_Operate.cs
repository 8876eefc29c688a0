// Plain stand-in for WComm_UDP, the vendor library of the Junson access controllers, which no
// registry serves. Its number, card and date conversions work; the UDP protocol with the
// controller lives inside the vendor library, so no frame is put on the wire, no controller
// ever answers (udp_comm gives an empty reply) and the run-information readers find nothing.
using System;
using System.Globalization;
using System.Text;

namespace WComm_UDP
{
    public class WComm_Operate
    {
        /// <summary>
        /// The error of the last framing call; 0 when it succeeded.
        /// </summary>
        public long ErrCode { get; private set; }

        /// <summary>
        /// The command text for one controller: its serial number (4 bytes) and the command.
        /// </summary>
        public string CreateBstrCommand(long serialNumber, string command)
        {
            if (string.IsNullOrEmpty(command) || command.Length % 2 != 0)
            {
                ErrCode = 1;
                return string.Empty;
            }
            ErrCode = 0;
            return NumToStrHex(serialNumber, 4) + command;
        }

        /// <summary>
        /// Sends nothing: the controller's protocol is the vendor's. The reply is empty.
        /// </summary>
        public string udp_comm(string frame, string ipAddress, int port)
        {
            return string.Empty;
        }

        /// <summary>
        /// The value as hex text over length bytes, low byte first: (0x1234, 2) gives "3412".
        /// </summary>
        public string NumToStrHex(long value, long length)
        {
            var text = new StringBuilder();
            for (int i = 0; i < length; i++)
                text.Append(((value >> (8 * i)) & 0xFF).ToString("X2"));
            return text.ToString();
        }

        /// <summary>
        /// The reverse of NumToStrHex.
        /// </summary>
        public long StrHexToNum(string text)
        {
            long value = 0;
            for (int i = text.Length / 2 - 1; i >= 0; i--)
                value = (value << 8) | long.Parse(text.Substring(i * 2, 2), NumberStyles.HexNumber);
            return value;
        }

        public string CardToStrHex(long cardNumber)
        {
            return NumToStrHex(cardNumber, 4);
        }

        /// <summary>
        /// A date ("yyyy-MM-dd") packed in 2 bytes: year from 2000 (7 bits), month (4), day (5).
        /// </summary>
        public string MSDateYmdToWCDateYmd(string date)
        {
            var d = DateTime.Parse(date, CultureInfo.InvariantCulture);
            return NumToStrHex(((d.Year - 2000) << 9) | (d.Month << 5) | d.Day, 2);
        }

        public string WCDateToMSDate(string text)
        {
            long value = StrHexToNum(text);
            return string.Format("{0:0000}-{1:00}-{2:00}", 2000 + (value >> 9), (value >> 5) & 0x0F, value & 0x1F);
        }

        /// <summary>
        /// A time ("HH:mm:ss") packed in 2 bytes: hour (5 bits), minute (6), seconds / 2 (5).
        /// </summary>
        public string MSDateHmsToWCDateHms(string time)
        {
            var t = DateTime.Parse(time, CultureInfo.InvariantCulture);
            return NumToStrHex((t.Hour << 11) | (t.Minute << 5) | (t.Second / 2), 2);
        }

        public long GetSNFromRunInfo(string runInfo)
        {
            return 0;
        }

        public string GetClockTimeFromRunInfo(string runInfo)
        {
            return string.Empty;
        }

        public long GetCardRecordCountFromRunInfo(string runInfo)
        {
            return 0;
        }

        public long GetPrivilegeNumFromRunInfo(string runInfo)
        {
            return 0;
        }

        public string GetSwipeDateFromRunInfo(string runInfo, ref long cardId, ref long status)
        {
            return string.Empty;
        }

        public long GetErrorNoFromRunInfo(string runInfo)
        {
            return 0;
        }

        public long GetDoorStatusFromRunInfo(string runInfo, int door)
        {
            return 0;
        }

        public long GetButtonStatusFromRunInfo(string runInfo, int button)
        {
            return 0;
        }
    }
}
