using System;
using System.Linq;
using Logs.Enum;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// What checkConnection of a Galaxy communication module answers.
    /// </summary>
    public enum GalaxyConnectionState : short
    {
        Nok = 0,
        ConnectOk = 1,
        AccesDenied = 2
    }

    /// <summary>
    /// Helpers of the Galaxy panel link: packet framing (header 0x40 | payload length, command,
    /// payload, check byte), keypad numbering and the meaning of the SIA event codes.
    /// </summary>
    public static class GalaxyTool
    {
        /// <summary>
        /// The panel addresses of the keypads, as GalaxyProtocol.avaibleKeyPad lists them.
        /// </summary>
        public static readonly int[] KeyPadArray = GalaxyProtocol.avaibleKeyPad.Values.Select(x => Convert.ToInt32(x)).ToArray();

        /// <summary>
        /// The user mask a new central starts with: every ordinary user (1 to NormalUserCount) of
        /// the first model, the one the editor preselects.
        /// </summary>
        public static System.Collections.Generic.List<int> GetDefaultMaskedValue()
        {
            return Enumerable.Range(1, GalaxyInfoSystemFactory.GetInfoSystem(default(GalaxyModelType)).NormalUserCount).ToList();
        }

        public static byte[] ConcatenateArrays(byte[] first, byte[] second)
        {
            return first.ConcateArray(second);
        }

        public static string ConvertByteArrayToString(byte[] data)
        {
            return Essential.Integrations.DSCNEO.Tool.DisplayTool.getStingValueFromArray(data);
        }

        public static string printPackageDetails(byte[] data)
        {
            if (data == null || data.Length == 0)
                return "Galaxy packet: none";
            return string.Format("Galaxy packet: header 0x{0:X2} (payload {1}), command 0x{2:X2}, check sum {3}, bytes: {4}",
                data[0], GalaxyProtocol.readDataLenght(data[0]), data.Length > 1 ? data[1] : 0,
                IsCheckSumCorrect(data) ? "ok" : "wrong", ConvertByteArrayToString(data));
        }

        /// <summary>
        /// The whole length of the packet that starts the data: header, command, payload and check
        /// byte.
        /// </summary>
        public static int GetPacketLengthFromHeader(byte[] data)
        {
            return GalaxyProtocol.readDataLenght(data[0]) + 3;
        }

        public static bool IsAckPacket(byte[] data)
        {
            return GalaxyProtocol.checkIfResponseIsPositiveAck(data);
        }

        /// <summary>
        /// The check byte of the first packet is 0xFF XORed with every byte before it.
        /// </summary>
        public static bool IsCheckSumCorrect(byte[] data)
        {
            int length = GetPacketLengthFromHeader(data);
            if (data.Length < length)
                return false;
            byte b = 0xFF;
            for (int i = 0; i < length - 1; i++)
                b ^= data[i];
            return b == data[length - 1];
        }

        /// <summary>
        /// The keypad number (the index in GalaxyProtocol.avaibleKeyPad) of a keypad address;
        /// -1 when the address is not a keypad.
        /// </summary>
        public static int ConvertGalaxyNbToKeypadNb(int galaxyNb)
        {
            foreach (var item in GalaxyProtocol.avaibleKeyPad)
            {
                if (item.Value == galaxyNb.ToString())
                    return item.Key;
            }
            return -1;
        }

        public static int ConvertKeypadNbToGalaxyNb(int keypadNb)
        {
            string address;
            return GalaxyProtocol.avaibleKeyPad.TryGetValue(keypadNb, out address) ? Convert.ToInt32(address) : -1;
        }

        /// <summary>
        /// The short code, its long description and log type (as GalaxyEvent knows them) and the
        /// state an element takes on that event.
        /// </summary>
        public static Tuple<string, string, LogType, State> eventCode(string shortCode)
        {
            var galaxyEvent = new GalaxyEvent(shortCode, 0);
            LogType logType = galaxyEvent.getLogtype();
            return Tuple.Create(shortCode, galaxyEvent.longDescription, logType, StateOfLogType(logType));
        }

        private static State StateOfLogType(LogType logType)
        {
            switch (logType)
            {
                case LogType.AlarmDetect:
                case LogType.EvtTestAlarm:
                    return State.alarm;
                case LogType.EvtBypass:
                    return State.bypass;
                case LogType.EvtSet:
                    return State.armed;
                case LogType.EvtWarningBit:
                    return State.sabotage;
                case LogType.EvtSupervision:
                    return State.damage;
                default:
                    return State.connected;
            }
        }
    }
}
