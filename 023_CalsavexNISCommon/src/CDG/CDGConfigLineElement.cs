/*
 * Holds one detector on the line: its Modbus address, the zone it belongs to, two sensor values
 * and a 6-byte serial number. FromArrayConfig reads one record out of the element block.
 * GetSerialNumber turns the serial bytes into a 12-character text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigLineElement : IRegisterData, IData
    {
        public int ModbusRegisterAddress { get; set; }

        public CDGConfigLineElement()
        {
            DetectedSensor = 0;
            RequiredSensor = 0;
            Zone = 0;
            Nb = 0;

            ModbusRegisterAddress = 0;
        }
        public int Zone { get; set; }
        public int DetectedSensor { get; set; }
        public int RequiredSensor { get; set; }
        public int Nb { get; set; }
        public List<byte> SerialNumber { get; set; }
        /// <summary>
        /// Byte 0 is not read: in the element block it is the count byte. Byte 1 is the address,
        /// bytes 2 to 7 the serial and bytes 8 and 9 the sensor values, so at least 10 bytes are
        /// needed.
        /// </summary>
        public bool FromArrayConfig(List<byte> data)
        {
            try
            {
                
                List<byte> sn = data.GetRange(2, 6);
                int mbAddress = data.ElementAt(1);
                int detResp = data.ElementAt(8);
                int detReq = data.ElementAt(9);
                // Byte 9 goes into DetectedSensor and byte 8 into RequiredSensor.
                DetectedSensor = detReq;
                RequiredSensor = detResp;
                ModbusRegisterAddress = mbAddress;
                SerialNumber = sn;
                GetSerialNumber();
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string GetSerialNumber()
        {
            string SerNr = "";
            // A null or empty serial gives an empty string; a serial shorter than six bytes throws
            // on indexing.
            if (SerialNumber != null && SerialNumber.Any())
            {
                char b, c;

                // The third serial byte is split by 5: the quotient becomes a digit or letter (10
                // gives 'A' via 55). The remainder 1 to 4 gives 'A' to 'D', and remainder 0 gives
                // 'Y'. For example 55 gives quotient 11 ('B') and remainder 0 ('Y').
                int a = SerialNumber[2] / 5;
                if (a > 9)
                {
                    b = (char)(a + 55);
                }
                else
                {
                    b = (char)(a + 48);
                }

                int c1 = (SerialNumber[2] % 5);
                if (c1 > 0)
                {
                    c = (char)(c1 + 64);
                }
                else
                {
                    c = (char)0x59;
                }

                // The other five bytes are written as uppercase hex, with single digits padded on
                // the right: 0x0A becomes "A0". The result is 2+2+1+1+2+2+2 = 12 characters.
                SerNr = (string.Format("{0}{1}{2}{3}{4}{5}{6}", SerialNumber[0].ToString("X").PadRight(2, '0'),
                 SerialNumber[1].ToString("X").PadRight(2, '0'), b,
                 c 
                 , SerialNumber[3].ToString("X").PadRight(2, '0'),
                 SerialNumber[4].ToString("X").PadRight(2, '0'),
                 SerialNumber[5].ToString("X").PadRight(2, '0'))).ToUpper();
            }
            return SerNr;
        }
    }
}
