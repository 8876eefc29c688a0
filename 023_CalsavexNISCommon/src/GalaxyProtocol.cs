/*
 * Checks and decodes the byte frames of a serial protocol, and converts between linear positions
 * and the four-digit device numbers used for a Galaxy object. A frame is read as a header byte
 * whose low six bits give the payload length, then a command byte, the payload and a final XOR
 * check byte. checkIfResponseIsOk validates that shape, while the classifier methods only test the
 * length and the command byte at position 1, so they also accept frames that were never validated.
 * Event text is parsed into GalaxyEvent objects by a chain of regular expressions, and user record
 * frames are located by indexOfUserFrame and then unpacked field by field into a GalaxyPersonel by
 * updatePerson. The address helpers choose one of two layouts from the Galaxy object's Sw3_8IsOn
 * flag. Members are static and the shared data are lookup tables that the class only reads;
 * several failures are logged through LogsTools and reported as 0, -1 or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Utilities;
using Utilities.ExtensionMethods;
using Utilities.StaticClasses;

namespace Calsavex.NIS.Common
{
    public class GalaxyProtocol
    {
        /// <summary>
        /// Command bytes accepted at position 1 of a frame. checkIfByteIsCommand scans this table,
        /// so a frame whose command byte is missing here fails checkIfResponseIsOk even when its
        /// length and check byte are right.
        /// </summary>
        private static byte[] blockCodes = new byte[] {0x30, 0x08, 0x38, 0x09, 0x39, 0x43, 0x4e, 0x4f, 0x40, 0x3f, 0x23, 0x41, 0x58};

        public static byte[] editPerson(GalaxyPersonel person)
        {
            return null;
        }

        public static byte[] readUser(int number)
        {
            return null;
        }

        public static byte[] setOutput(int id)
        {
            return null;
        }

        public static byte[] unSetOutput(int id)
        {
            
            return null;
        }

        public static byte[] stateGeneralZone(int i)
        {
            return null;
        }

        public static byte[] stateOutput()
        {
            return null;
        }

        public static byte[] getAlarms()
        {
            return null;
        }

        public static byte[] stateAlarmZone(int i)
        {
            return null;
        }

        public static byte[] stateOpenZone(int i)
        {
            return null;
        }

        public static byte[] stateTamperZone(int i)
        {
            return null;
        }

        public static byte[] stateResistanceZone(int i)
        {
            return null;
        }

        public static byte[] stateOmitZone(int i)
        {
            return null;
        }

        public static byte[] stateMaskZone(int i)
        {
            return null;
        }

        public static byte[] stateFaultZone(int i)
        {
            return null;
        }

       

        public static byte[] setAllGroup()
        {
           return null;
        }
        public static byte[] forceSetAllGroup()
        {
           return null;
        }

        public static byte[] unSetAllGroup()
        {
            return null;
        }

        public static byte[] resetGroup(int i)
        {
            return null;
        }

        public static byte[] resetAllGroup()
        {
            return null;
        }

        public static byte[] setGroup(int i)
        {
            return null;
        }

        public static byte[] unSetGroup(int i)
        {
            return null;
        }

        public static byte[] forceSetGroup(int i)
        {
            return null;
        }

        public static byte[] groupState()
        {
            return null;
        }

       
        public static byte[] setTime()
        {
           return null;
        }

        public static byte[] erase()
        {
            return converToByteMessage("XEV");
        }

        public static byte[] omitZone(int i, Galaxy galaxy)
        {
            return null;
        }

        public static byte[] UnOmitZone(int i, Galaxy galaxy)
        {
            return null;
        }

        public static byte[] sendPositiveAck()
        {
            return null;
        }

        public static byte[] sendNegativeAck()
        {
            return null;
        }

        public static byte[] sendCode(string code)
        {
            return null;
        }

        public static byte[] sendPin(string code)
        {
            return null;
        }


        /// <summary>
        /// True when b equals any entry of blockCodes, found by a linear scan over the table.
        /// </summary>
        public static bool checkIfByteIsCommand(byte b)
        {
            return blockCodes.Any(x => x == b);
        }

        /// <summary>
        /// This method checks if data passes protocol
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool checkIfResponseIsOk(byte[] data)
        {
            bool result = false;
            // Each test guards the next: the null and minimum-length checks come first so that
            // data[0], data[1] and the last byte can be read. The length rule counts header,
            // command and check byte as the fixed 3, so a 5-byte frame passes only if
            // readDataLenght(data[0]) is 2, for example with 0x42 or 0xC2, because the top two
            // header bits are ignored.
            if (data != null && data.Length >= 3 && data.Length - 3 == readDataLenght(data[0]) && checkIfByteIsCommand(data[1]) && checkColumnParity(data))
            {
                return true;
            }

            return result;


        }

        private static byte[] packMsg(byte[] data)
        {
           return null;
        }

        private static byte[] converToByteMessage(string data)
        {
          return null;
        }

        /// <summary>
        /// XORs 255 with the header and with every data byte. For header 0x41 and data {0x43,
        /// 0x30}: 0xFF ^ 0x41 = 0xBE, ^ 0x43 = 0xFD, ^ 0x30 = 0xCD, which is the value
        /// checkColumnParity rebuilds from the same bytes in a received frame.
        /// </summary>
        private static byte calculateCheckSum(byte header, byte[] data)
        {
            byte b = 255;
            b ^= header;
            foreach (byte n in data)
            {
                b ^= n;
            }

            return b;
        }

        /// <summary>
        /// Treats data[0] as the command byte and stores the count of the bytes after it in the low
        /// six bits, on top of the fixed 0x40. For data {0x43, 0x30, 0x31} the count is 2, giving
        /// 0x42; a one-byte array gives plain 0x40. A count above 63 does not fit the six-bit field
        /// that readDataLenght reads back.
        /// </summary>
        private static byte createHeader(byte[] data)
        {
          if (data.Length > 1)
          {
              byte[] subArray = GenericStatic.SubArray<byte>(data, 1, data.Length - 1);

              return (byte)((byte)Convert.ToInt32("01000000", 2) | (byte)subArray.Length);
          }
          else
          {
              return (byte)Convert.ToInt32("01000000", 2);
          }
      }

      /// <summary>
      /// Keeps the low six bits of a header byte as the payload length, so the result always lies
      /// between 0 and 63; 0x45 gives 5.
      /// </summary>
      public static int readDataLenght(byte t)
        {
            return t & 63;
        }

      

        /// <summary>
        /// XORs 255 with every byte except the last and compares the result with the last byte,
        /// which is the calculateCheckSum rule applied to header and data together. The array needs
        /// at least one byte; checkIfResponseIsOk calls this only after requiring three.
        /// </summary>
        private static bool checkColumnParity(byte[] data)
        {
            byte b = 255;
            for (int i = 0; i < data.Length - 1; i++)
            {
                b ^= data[i];
            }
            return b == data[data.Length - 1];        
        }
        
        /// <summary>
        /// oblcieza czy odpowiedar w dtt przy wysylaniu jednej wiadomosci
        /// </summary>
        /// <param name="sendData"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public static bool checkIfDataIsResponseOnLastMsg(byte[] sendData, byte[] response)
        {
            // Pairs the command byte of the sent frame with the command bytes that count as an
            // answer to it. 0x3f accepts 0x40 or 0x39. 0x43 accepts 0x38, 0x08, 0x39, 0x09 or an
            // echoed 0x43. 0x58 accepts the same four, plus 0x58 or 0x40. Any other sent command,
            // or either array being null or shorter than 3 bytes, gives false.
            if (sendData != null && sendData.Length >= 3 && response != null && response.Length >= 3)
            {
                if (sendData[1] == 0x3f)
                {
                    //check if event is readUser message  (0x3f == ?)
                    if (response[1] == 0x40 || response[1] == 0x39)
                    {
                        return true;
                    }
                }
                if (sendData[1] == 0x43)
                {
                    if (response[1] == 0x38 || response[1] == 0x08 || response[1] == 0x39 || response[1] == 0x09)
                    {
                        return true;
                    }
                }
                if (sendData[1] == 0x58)
                {
                    if (response[1] == 0x38 || response[1] == 0x08 || response[1] == 0x39 || response[1] == 0x09)
                    {
                        return true;
                    }
                }
                if (sendData[1] == 0x43 && response[1] == 0x43)
                {
                  return true;
                }
                if (sendData[1] == 0x58 && response[1] == 0x58)
                {
                 return true;
                }
                if (sendData[1] == 0x58 && response[1] == 0x40)
                {
                  return true;
                }
            }

            return false;
        }

        public static bool checkIfDataIsEventMsg(byte[] data)
        {
            // Command bytes 0x4e and 0x4f mark event frames; both are also listed in
            // checkIfDataNeedToSendAck.
            if (data != null && data.Length >= 3)
            {
                //check if event is event msgO or msgN
                if (data[1] == 0x4e || data[1] == 0x4f)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool checkIfDataIsLongEventDescription(byte[] data)
        {
            if (data != null && data.Length >= 3)
            {
                // Command 0x41 marks a long event description, whose text
                // getLongDescrptionFromEvent extracts.
                if (data[1] == 0x41)
                {
                    return true;
                }
            }

            return false;
        }

       public static bool checkIfDataIsControlCommunicationEvent(byte[] data)
        {
            //    << BOV / 01101111 / 1111011 / 238 >> - Obserwable mode.Phase 1.
            if (data != null && data.Length>=3)
            {
                // Needs the exact header 0x42, which readDataLenght reads as a 2-byte payload,
                // together with command 0x4f. An event frame with 0x4f and any other payload
                // length gives false here.
                if (data[0] == 0x42 && data[1] == 0x4f)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Skips the header and takes data.Length - 2 bytes from offset 1. The command byte
        /// therefore starts the text and the final byte is dropped, and the bytes are decoded with
        /// the platform's default encoding. data must be non-null and hold at least 2 bytes.
        /// </summary>
        public static string getEventString(byte[] data)
        {
            //its not valid because part of returning array is question mark at end
            byte[] tempArray = GenericStatic.SubArray<byte>(data, 1, data.Length - 2);
            return System.Text.Encoding.Default.GetString(tempArray);
        }

        public static string getLongDescrptionFromEvent(byte[] data)
        {
            string temp = "";
            // Needs more than 3 bytes and command 0x41. The text starts after the command byte at
            // offset 2 and spans data.Length - 3 bytes, so the final byte is left out. Any other
            // input returns an empty string rather than null.
            if (data != null && data.Length > 3)
            {
                if (data[1] == 0x41)
                {
                    //pomijamy ostatni znak ?
                    byte[] textTemp = GenericStatic.SubArray<byte>(data, 2, data.Length - 3);
                    temp = System.Text.Encoding.Default.GetString(textTemp);
                }
            }

            return temp;
        }

        public static bool checkIfResponseIsPositiveAck(byte[] data)
        {
            // 0x38 and 0x08 count as a positive acknowledgement; they are also among the answers
            // that checkIfDataIsResponseOnLastMsg accepts for sent commands 0x43 and 0x58.
            if (data != null && data.Length >= 3)
            {
                if (data[1] == 0x38 || data[1] == 0x08)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool checkIfDataNeedToSendAck(byte[] data)
        {
            // Unlike the other classifiers, this one needs only two bytes. Event frames 0x4f and
            // 0x4e, long descriptions 0x41 and frames with command 0x23 call for an
            // acknowledgement.
            if (data != null && data.Length > 1)
            {
                if (data[1] == 0x4f || data[1] == 0x4e || data[1] == 0x23|| data[1] == 0x41)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool passwordResponseIsValid(byte[] b)
        {
            // 0x40 at position 1 marks an accepted password; the same byte is also an accepted
            // answer to sent commands 0x3f and 0x58.
            if (b != null && b.Length >= 3 && b[1] == 0x40)
                    {
                        return true;
                    }
                
            

            return false;
        }

        public static bool passwordRequest(byte[] b)
        {
            if (b != null && b.Length >= 3 && b[1] == 0x81)
            {
                return true;
            }



            return false;
        }

        /// <summary>
        /// Encodes the pattern as ASCII and compares it byte by byte with b, starting at b[1], so
        /// the header byte is skipped and the pattern must follow it directly. Characters such as
        /// '*' are compared literally, not as wildcards. Returns false at the first difference, or
        /// when b is null or shorter than the pattern.
        /// </summary>
        private static bool responsePaternValidation(byte[] b, string data)
        {
            byte[] patern = Encoding.ASCII.GetBytes(data);
            if (b != null && b.Length >= patern.Length)
            {
                int i = 1;
                foreach (byte pat in patern)
                {
                    if (pat != b[i])
                    {
                        return false;
                    }
                    i++;
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// this method validate data response
        /// </summary>
        /// <param name="b"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public static bool StateResponseIsValid(byte[] b, int i)
        {
            // The integer is appended as decimal text, so i = 3 checks for "XZS3" and i = 12
            // checks for "XZS12" right after the header.
            return responsePaternValidation(b, "XZS" + i);
        }

        /// <summary>
        /// this method validate data response
        /// </summary>
        /// <param name="b"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public static bool AlarmResponseIsValid(byte[] b, int i)
        {
            // The "10" is joined in front of the number as text, not added to it: i = 5 gives the
            // pattern "XZS105".
            return responsePaternValidation(b, "XZS10" + i);
        }

        /// <summary>
        /// this method validate data response
        /// </summary>
        /// <param name="b"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public static bool OpenResponseIsValid(byte[] b, int i)
        {
            // Built the same way as AlarmResponseIsValid, with the prefix "XZS20"; for example, i
            // = 1 gives "XZS201".
            return responsePaternValidation(b, "XZS20" + i);
        }

        /// <summary>
        /// this method validate data response
        /// </summary>
        /// <param name="b"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public static bool tamperResponseIsValid(byte[] b, int i)
        {
            // Prefix "XZS30" followed by i in decimal, checked from b[1].
            return responsePaternValidation(b, "XZS30" + i);
        }

        /// <summary>
        /// this method validate data response
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool outputResponseIsValid(byte[] b)
        {
            // With the header byte, this 8-character prefix covers 9 bytes, which is the offset
            // that removeFrameForOutputData skips.
            return responsePaternValidation(b, "COR1000*");
        }

        /// <summary>
        /// this method validate data response
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        public static bool groupResponseIsValid(byte[] b)
        {
            // The header plus this 4-character prefix is 5 bytes, the offset that
            // removeFrameForGroupData skips.
            return responsePaternValidation(b, "CSA*");
        }

        /// <summary>
        /// this method validate data response
        /// </summary>
        /// <param name="b"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public static bool ResistanceResponseIsValid(byte[] b, int i)
        {
            // Prefix "XZS40" followed by i in decimal, checked from b[1].
            return responsePaternValidation(b, "XZS40" + i);
        }

        /// <summary>
        /// this method validate data response
        /// </summary>
        /// <param name="b"></param>
        /// <param name="i"></param>
        /// <returns></returns>
        public static bool OmitResponseIsValid(byte[] b, int i)
        {
            // Prefix "XZS50" followed by i in decimal, checked from b[1].
            return responsePaternValidation(b, "XZS50" + i);
        }
        /// <summary>
        /// Prefix "XZS60" followed by i in decimal, checked from b[1].
        /// </summary>
        public static bool MaskResponseIsValid(byte[] b, int i)
        {
            return responsePaternValidation(b, "XZS60" + i);
        }
        /// <summary>
        /// Prefix "XZS70" followed by i in decimal, checked from b[1].
        /// </summary>
        public static bool FaultResponseIsValid(byte[] b, int i)
        {
            return responsePaternValidation(b, "XZS70" + i);
        }

        public static byte[] removeFrameForZoneData(byte[] b)
        {
            // Drops the first 8 bytes and the final check byte and returns the bytes in between;
            // arrays shorter than 8 give null. For a 12-byte frame, the result is bytes 8 to 10.
            if (b.Length >= 8)
            {
                return GenericStatic.SubArray<byte>(b, 8, b.Length - 1 - 8);
            }
            else
            {
                return null;
            }
        }

        public static byte[] removeFrameForOutputData(byte[] b)
        {
            // Same as removeFrameForZoneData, but with a 9-byte prefix; a 14-byte frame yields
            // bytes 9 to 12.
            if (b.Length >= 9)
            {
                return GenericStatic.SubArray<byte>(b, 9, b.Length - 1 - 9);
            }
            else
            {
                return null;
            }
        }

        public static byte[] removeFrameForGroupData(byte[] b)
        {
            // Same scheme, with a 5-byte prefix; an 8-byte frame yields bytes 5 and 6.
            if (b.Length >= 5)
            {
                return GenericStatic.SubArray<byte>(b, 5, b.Length - 1 - 5);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// number is one-based, so group 1 reads data[0]. A set group is marked by 0x31, and a
        /// part-set one by 0x32 in checkIfGroupIsPartSet, so one byte never satisfies both. A
        /// position past the end is logged and reads as not set.
        /// </summary>
        public static bool checkIfGroupIsSet(byte[] data, int number)
        {
          //enum movement
          int index = number - 1;
          if (index < data.Length)
          {
              return (data[index] == 0x31);
          }

          LogsTools.AddLogToFile("Galaxy Protocol, check if group is set: index out of range!");
          return false;
        }

        public static bool checkIfGroupIsPartSet(byte[] data, int number)
        {
            int index = number - 1;
            if (index < data.Length)
            {
                return (data[index] == 0x32);
            }

            LogsTools.AddLogToFile("Galaxy Protocol, check if group is part set: index out of range!");
            return false;
        }

        public static bool checkIfStateIsSet(byte[] data, int number)
        {
            //enum movement
            int byteIndex = (number - 1)/8;
            int offset = (number - 1)%8;
            if (byteIndex < data.Length)
            {
                return data[byteIndex].IsBitSet(offset);
            }
            LogsTools.AddLogToFile("Galaxy Protocol, check if state is set: index out of range!");

            return false;
        }

        

        public static GalaxyEvent getEventFromData(byte[] data)
        {
            // Each setter receives every byte that follows its two-byte marker up to the next
            // 0x2f. setEventTypeAndZone receives whatever follows the last 0x2f.
            GalaxyEvent t = new GalaxyEvent();
            t.setTime(findParametersInByteData(data, new byte[]{0x74, 0x69}));
            t.setGroup(findParametersInByteData(data, new byte[]{0x72, 0x69}));
            t.setUser(findParametersInByteData(data, new byte[]{0x69, 0x64}));
            t.setPeripheral(findParametersInByteData(data, new byte[]{0x70, 0x69}));

            t.setEventTypeAndZone(findEventsInByteData(data, new byte[]{0x2f})); ;
            return t;
        }

       

        private static byte[] findEventsInByteData(byte[] data, byte[] searchText)
        {
            List<byte> list = new List<byte>(data);
            // If 0x2f never occurs, LastIndexOf gives -1 and the whole array is copied; if 0x2f is
            // the final byte, the result is empty.
            int last2Index = list.LastIndexOf((searchText[0]));
            byte[] eventByte = new byte[list.Count - last2Index - 1];
            list.CopyTo(last2Index+1, eventByte, 0, list.Count - last2Index - 1); ;
            return eventByte;


        }

        private static List<byte> findParametersInByteData(byte[] data, byte[] searchText)
        {
            List<byte> list = new List<byte>(data);
            int field = 0;
            bool endSearch = false;
            List<byte> parameterByteArray = new List<byte>();
            // Walks each occurrence of searchText[0]. Where the next byte equals searchText[1],
            // the bytes after the pair up to the next 0x2f are appended to one shared list, so a
            // repeated marker concatenates its values.
            while (!endSearch)
            {
              int index =  list.IndexOf(searchText[0], field);
                if (index == -1 || (index == list.Count))
                {
                    endSearch = true;                                      
                }

                // The next search starts one byte after the hit, so a marker that begins inside
                // the previous pair is still found.
                field = index + 1;
                if (field < data.Count() && list[index+1] == searchText[1])
                {
                  // When no 0x2f follows, the loop reads past the end of the list; the exception
                  // is swallowed and the bytes gathered so far are kept.
                  try
                  {
                    for (int i = index + 2; list[i] != 0x2F; i++)
                    {
                        parameterByteArray.Add(list[i]);
                    }
                  }
                  catch (Exception)
                  {
                  }
                }
               
            }

            
            return parameterByteArray;

        }

        public static GalaxyEvent getEventFromString(string data)
        {
            // The ten patterns are tried in this order, and the first match decides the result, so
            // a new pattern must sit where no earlier one can match its text. Each is anchored
            // only at the end, so anything before the N or O is ignored.
            Regex regex0 = new Regex("(N|O)(ti(\\d\\d):(\\d\\d))(/ri(\\d\\d))?(/(\\D\\D))(\\d\\d\\d\\d)$");
            Regex regex1 = new Regex("(N|O)(\\D\\D)(\\d\\d\\d\\d)$");
            Regex regex2 = new Regex("(N|O)(ti(\\d\\d):(\\d\\d))(/ri(\\d\\d))?(/id(\\d\\d\\d))(/pi(\\d\\d\\d))(/(\\D\\D))$");
            Regex regex3 = new Regex("(N|O)(\\D\\D)(\\d\\d\\d)$");
            Regex regex4 = new Regex("(N|O)(ti(\\d\\d):(\\d\\d))(/ri(\\d\\d))?(/pi(\\d\\d\\d))(/(\\D\\D))$");
            Regex regex5 = new Regex("(N|O)(ti(\\d\\d):(\\d\\d))(/ri(\\d\\d))?(/(\\D\\D))$");
            Regex regex6 = new Regex("(N|O)(ti(\\d\\d):(\\d\\d))(/pi(\\d\\d\\d\\d))(/id(\\d\\d\\d))(/(\\D\\D))$");
            Regex regex7 = new Regex("(N|O)(ti(\\d\\d):(\\d\\d))(/pi(\\d\\d\\d\\d))(/(\\D\\D))$");
            Regex regex8 = new Regex("(N|O)(ti(\\d\\d):(\\d\\d))(/ri(\\d\\d))(/id(\\d\\d\\d))(/(\\D\\D))$");
            Regex regex9 = new Regex("(N|O)(ti(\\d\\d):(\\d\\d))(/ri(\\d\\d))(/id(\\d\\d\\d))(/pi(\\d\\d\\d\\d))(/(\\D\\D))$");
            // Example: "Nti12:34/ri02/AB0015" gives hour 12, minute 34, group 2, short code "AB"
            // and zone 15.
            if (regex0.IsMatch(data))
            {
                try
                {
                    // The match is run again from the pattern text to read the captures. Group
                    // numbers count every opening parenthesis, including the outer ones, which is
                    // why the short code is group 8 and the zone group 9.
                    MatchCollection matchCollection = Regex.Matches(data, regex0.ToString());

                    int hour = Convert.ToInt32(matchCollection[0].Groups[3].Value);
                    int minute = Convert.ToInt32(matchCollection[0].Groups[4].Value);
                    int group = 0;
                    // Group 6 (ri) is optional. When it is absent the value is an empty string,
                    // TryParse fails and group stays 0.
                    Int32.TryParse(matchCollection[0].Groups[6].Value, out group);
                    string shortCode = matchCollection[0].Groups[8].Value;
                    int zone = Convert.ToInt32(matchCollection[0].Groups[9].Value);
                
                    return new GalaxyEvent(hour, minute, group, shortCode, zone);
                }
                catch (Exception ex)
                {
                
                    // Conversion failures are logged together with the input and then rethrown to
                    // the caller.
                    LogsTools.AddLogToFile("Galaxyprotocol, regex1 does not pass to data " + ex.ToString() + " " + data);
                    throw;
                }

             
            }
          
            // Example: "OAB0015" gives short code "AB" and zone 15, with no time.
            if (regex1.IsMatch(data))
            {
                try
                {
                    MatchCollection matchCollection = Regex.Matches(data, regex1.ToString());
                    string shortCode = matchCollection[0].Groups[2].Value;
                    int zone = Convert.ToInt32(matchCollection[0].Groups[3].Value);
                
                    return new GalaxyEvent(shortCode,zone);

                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile("Galaxyprotocol, regex2 does not pass to data " + ex.ToString() + " " + data);
                    throw;
                }
             
            }
            // Example: "Oti08:05/id012/pi103/AB" gives hour 8, minute 5, group 0, id 12,
            // peripheral 103 and short code "AB"; Convert.ToInt32 drops the leading zeros.
            if (regex2.IsMatch(data))
            {
                try
                {
                    MatchCollection matchCollection = Regex.Matches(data, regex2.ToString());
                    int hour = Convert.ToInt32(matchCollection[0].Groups[3].Value);
                    int minute= Convert.ToInt32(matchCollection[0].Groups[4].Value);
                    int group = 0;
                    Int32.TryParse(matchCollection[0].Groups[6].Value, out group);
                    int id = Convert.ToInt32(matchCollection[0].Groups[8].Value);
                    int peripheral = Convert.ToInt32(matchCollection[0].Groups[10].Value);
                    string shortCode = matchCollection[0].Groups[12].Value;
                    return new GalaxyEvent(hour, minute, group, id, peripheral, shortCode);
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile("Galaxyprotocol, regex1 does not pass to data " + ex.ToString() + " " + data);
                    throw;
                }
            }
            // Example: "NAB123" gives user id 123 and short code "AB".
            if (regex3.IsMatch(data))
            {

                try
                {
                    MatchCollection matchCollection = Regex.Matches(data, regex3.ToString());
                    string shortCode = matchCollection[0].Groups[2].Value;
                    int userId = Convert.ToInt32(matchCollection[0].Groups[3].Value);
                    return new GalaxyEvent(userId, shortCode);
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile("Galaxyprotocol, regex1 does not pass to data " + ex.ToString() + " " + data);
                    throw;
                }
               
            }
            // The optional /ri part is accepted but not read. The peripheral has three digits
            // here; a four-digit peripheral with no id falls through to regex7.
            if (regex4.IsMatch(data))
            {
                try
                {
                    MatchCollection matchCollection = Regex.Matches(data, regex4.ToString());
                    int hour = Convert.ToInt32(matchCollection[0].Groups[3].Value);
                    int minute = Convert.ToInt32(matchCollection[0].Groups[4].Value);
                    int peripheral = Convert.ToInt32(matchCollection[0].Groups[8].Value);
                    string shortCode = matchCollection[0].Groups[10].Value;
                    return new GalaxyEvent(hour, minute, peripheral, shortCode, true);
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile("Galaxyprotocol, regex1 does not pass to data " + ex.ToString() + " " + data);
                    throw;
                }
            
            }
            // Example: "Nti07:30/ri01/AB" gives group 1. Unlike the earlier branches, a conversion
            // failure here is logged and answered with an event whose option is 0, not rethrown.
            if (regex5.IsMatch(data))
            {

                try
                {
                    MatchCollection matchCollection = Regex.Matches(data, regex5.ToString());
                    int hour = Convert.ToInt32(matchCollection[0].Groups[3].Value);
                    int minute = Convert.ToInt32(matchCollection[0].Groups[4].Value);
                    int group = 0;
                    Int32.TryParse(matchCollection[0].Groups[6].Value, out group);
                    string shortCode = matchCollection[0].Groups[8].Value;
                    return new GalaxyEvent(hour, minute, group, shortCode);

                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile("Galaxyprotocol, regex1 does not pass to data " + ex.ToString() + " " + data);
                    return new GalaxyEvent() {option = 0};
                }
                
            }
            // The branches from here on have no try block, so a conversion failure propagates
            // without being logged. Here the peripheral has four digits and the group is passed as
            // 0; "Nti10:00/pi1234/id005/AB" gives peripheral 1234 and id 5.
            if (regex6.IsMatch(data))
            {
                MatchCollection matchCollection = Regex.Matches(data, regex6.ToString());
                int hour = Convert.ToInt32(matchCollection[0].Groups[3].Value);
                int minute = Convert.ToInt32(matchCollection[0].Groups[4].Value);
                int id = Convert.ToInt32(matchCollection[0].Groups[8].Value);
                int peripheral = Convert.ToInt32(matchCollection[0].Groups[6].Value);
                string shortCode = matchCollection[0].Groups[10].Value;
                return new GalaxyEvent(hour, minute, 0, id,peripheral, shortCode);
            }
            // Example: "Nti10:00/pi1234/AB" gives peripheral 1234; the arguments use the same
            // constructor overload as the regex4 branch.
            if (regex7.IsMatch(data))
            {
                MatchCollection matchCollection = Regex.Matches(data, regex7.ToString());
                int hour = Convert.ToInt32(matchCollection[0].Groups[3].Value);
                int minute = Convert.ToInt32(matchCollection[0].Groups[4].Value);
                int peripheral = Convert.ToInt32(matchCollection[0].Groups[6].Value);
                string shortCode = matchCollection[0].Groups[8].Value;
                return new GalaxyEvent(hour, minute, peripheral, shortCode,true);
            }
            // Here /ri is required: "Nti10:00/ri03/id005/AB" gives group 3 and user 5.
            if (regex8.IsMatch(data))
            {
                MatchCollection matchCollection = Regex.Matches(data, regex8.ToString());
                int hour = Convert.ToInt32(matchCollection[0].Groups[3].Value);
                int minute = Convert.ToInt32(matchCollection[0].Groups[4].Value);
                int group = Convert.ToInt32(matchCollection[0].Groups[6].Value);
                int user = Convert.ToInt32(matchCollection[0].Groups[8].Value);
                string  shortCode = matchCollection[0].Groups[10].Value;
                return new GalaxyEvent(hour, minute, group,user, shortCode, true);
            }
            // Example: "Nti10:00/ri03/id005/pi1234/AB" gives group 3, id 5 and peripheral 1234.
            // With a three-digit peripheral, regex2 would match first.
            if (regex9.IsMatch(data))
            {
                MatchCollection matchCollection = Regex.Matches(data, regex9.ToString());
                int hour = Convert.ToInt32(matchCollection[0].Groups[3].Value);
                int minute = Convert.ToInt32(matchCollection[0].Groups[4].Value);
                int group = Convert.ToInt32(matchCollection[0].Groups[6].Value);
                int id = Convert.ToInt32(matchCollection[0].Groups[8].Value);
                int peripheral = Convert.ToInt32(matchCollection[0].Groups[10].Value);
                string shortCode = matchCollection[0].Groups[12].Value;
                return new GalaxyEvent(hour, minute, group, id, peripheral,shortCode);
            }

            // No pattern matched, so the input is logged and an event with option 0 is returned.
            // This is the same result the regex5 branch gives on failure, so callers can test
            // option.
            LogsTools.AddLogToFile("GalaxyEvent, checkIfIsValidAnyRegExp nothing pass to " + data);
            return new GalaxyEvent() {option = 0};
        }

        
        #region GALAXY BIT POSIOTION2 ADDRESS

        /// <summary>
        /// this method return bit position for galaxy detector (4,8,12...) for outputs (1,2,3,...)
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static int getGalaxyBitOrder(int number, Galaxy galaxy)
        {
          //enum movement
    
          if (galaxy.Sw3_8IsOn)
            {
                // galaxy must not be null. Both layouts keep numbers 1 to 16 unchanged and return
                // 0 outside 1 to 520; they differ only in the shift applied above 16.
                return getGalaxyBitOrderForsw3_8On(number);
            }
            else
            {
                return getGalaxyBitOrderForsw3_8Off(number);
            }
            

        }

      
        /// <summary>
        /// Example: number 17 gives index 16 and position 25. An out-of-range index is logged
        /// before 0 is returned.
        /// </summary>
        private static int getGalaxyBitOrderForsw3_8On(int number)
        {
            //enum movement
          int index = number - 1;
            // Numbers 1 to 16 map to the same position. Numbers 17 to 520 are shifted up by 8 (index
            // + 9 = number + 8). Anything else is logged and gives 0.
            if (index >= 0 && index <= 15)
            {
                //1001 - 1004 + 11 - 18 + 1-4
                return index + 1;
            }
          else if (index >= 16 && index < 520)
            {
                //100-107 + 200-207 + 300-307 + 400-407
                return index + 9;
            }
            else
            {
                LogsTools.AddLogToFile("BLAD" + index);

                return 0;
            }
        }

        /// <summary>
        /// Numbers 17 to 520 move up by 16 here instead of 8, so number 17 gives index 16 and
        /// position 33. Outside 1 to 520, the index is logged and 0 is returned.
        /// </summary>
        private static int getGalaxyBitOrderForsw3_8Off(int number)
        {
            //enum movement
            int index = number - 1;
          if (index >= 0 && index <= 15)
            {
                
                return index + 1;
            }
          else if (index >= 16 && index < 520)
            {
                //100-107 + 200-207 + 300-307 + 400-407
                return index + 17;
            }
            else
            {
                LogsTools.AddLogToFile("BLAD" + index);
                return 0;
            }
        }

        /// <summary>
        /// this method return index for galaxy in array of possible outputs 1-12 + 1001-1014 + 2001-2014 + 3001-3014  + 4001-4014 
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static int getIndexOfGalaxyOutputAdress(int number)
        {
            // A -1 from galaxyOutputIndex is logged with the number and still returned, so callers
            // must test for it.
            int index = galaxyOutputIndex(number);

            if (index == -1)
            {
                LogsTools.AddLogToFile("nie znaleziono" + number);
            }

            return index;
        }

        private static int galaxyOutputIndex(int n)
        {
            // Reverses galaxyOutputForSw3_8on. The twelve listed numbers map to 0 to 11, and other
            // four-digit numbers are split into module (thousands digit), device (the digits after
            // it, divided by 10) and channel (last digit).
            switch (n)
            {
                case 1001:
                    return 0;
                case 1002:
                    return 1;
                case 1003:
                    return 2;
                case 1004:
                    return 3;
                case 11:
                    return 4;
                case 12:
                    return 5;
                case 13:
                    return 6;
                case 14:
                    return 7;
                case 1:
                    return 8;
                case 2:
                    return 9;
                case 3:
                    return 10;
                case 4:
                    return 11;

                default:
                    // Example: 2034 gives module 2, device 3 and channel (2034 - 2030 - 1) % 4 =
                    // 3, so the index is 64 + 12 + 3 + 8 = 87, which galaxyOutputForSw3_8on maps
                    // back to 2034. Unlisted numbers below 1000, or 5000 and above, give -1.
                    int module = n / 1000;
                    if (module >= 1 && module <= 4)
                    {
                        int device = ((n - module * 1000) / 10);
                        if (device >= 0 && device <= 15)
                        {
                            // The modulo folds last digits 5 to 8 onto channels 0 to 3, so 1015
                            // gives the same index as 1011. A last digit of 0 gives -1 % 4 = -1 in
                            // C#, which fails the next test and ends in -1.
                            int channel = (n - (module * 1000 + device * 10) - 1) % 4;

                            if (channel >= 0 && channel <= 3)
                            {
                                return (module - 1) * 64 + (device ) * 4 + channel + 8;
                            }
                          }


                    }

                    return -1;
            }

        }

        public static int getGalaxyOutputAdress(int number, Galaxy parent)
        {
            //enum movement
            int index = number - 1;
            int temp = -1;
            // A null parent leaves temp at -1, which is logged and turned into 0; for callers, 0
            // is the failure value here, not -1.
            if (parent != null)
            {
                temp = parent.Sw3_8IsOn ? galaxyOutputForSw3_8on(index) : galaxyOutputForSw3_8off(index);
            }

            if (temp == -1)
            {
                LogsTools.AddLogToFile("BLAD" + index);
                return 0;
            }

            
            return temp;
        }

        private static int galaxyOutputForSw3_8on(int index)
        {
            // index is zero-based. Positions 0 to 11 are fixed. From 12 to 263, each block of 64
            // positions after the first 8 is one module, each 4 positions are one device, and
            // index % 4 plus one is the channel.
            switch (index)
            {
                case 0:
                    return 1001;
                case 1:
                    return 1002;
                case 2:
                    return 1003;
                case 3:
                    return 1004;
                case 4:
                    return 11;
                case 5:
                    return 12;
                case 6:
                    return 13;
                case 7:
                    return 14;
                case 8:
                    return 1;
                case 9:
                    return 2;
                case 10:
                    return 3;
                case 11:
                    return 4;
                default:
                    if (index >= 12 && index < 264)
                    {
                        // Example: index 16 gives module 1, device 2 and channel 1, so 1021. Index
                        // 263 gives 4154, the highest address this mapping produces.
                        int module = ((index - 8) / 64) + 1;
                        int device = ((index - 8) - (module-1) *64) / 4;
                        int channel = (index % 4) + 1;

                        return module * 1000 + device * 10 + channel;
                    }
                    else
                    {
                        return -1;
                    }
            }
          
        }

        private static int galaxyOutputForSw3_8off(int index)
        {
            // Differs from galaxyOutputForSw3_8on only at positions 4 to 7, which give 1011 to
            // 1014 instead of 11 to 14; from index 12 on, the same formula is used.
            switch (index)
            {
                case 0:
                    return 1001;
                case 1:
                    return 1002;
                case 2:
                    return 1003;
                case 3:
                    return 1004;
                case 4:
                    return 1011;
                case 5:
                    return 1012;
                case 6:
                    return 1013;
                case 7:
                    return 1014;
                case 8:
                    return 1;
                case 9:
                    return 2;
                case 10:
                    return 3;
                case 11:
                    return 4;
                default:
                    if (index >= 12 && index < 264)
                    {
                        int module = ((index - 8) / 64) + 1;
                        int device = ((index - 8) - (module - 1) * 64) / 4;
                        int channel = (index % 4) + 1;

                        return module * 1000 + device * 10 + channel;
                    }
                    else
                    {
                        return -1;
                    }
            }
            
        }

#endregion

        #region GALAXY MODULE

        /// <summary>
        /// number is one-based: 1 to 8 give 100 to 107, 9 to 16 give 200 to 207, and so on up to
        /// 407 for 32. Anything else gives 0.
        /// </summary>
        public static int galaxyModule(int number)
        {
            int index = number - 1;
            int[] addresses = {100, 101, 102, 103, 104, 105, 106, 107, 200, 201, 202, 203, 204, 205, 206, 207, 300, 301, 302, 303, 304, 305, 306, 307, 400, 401, 402, 403, 404, 405, 406, 407};
            if (index >= 0 && index < 32)
            {
                return addresses[index];
            }
            return 0;
        }


        /// <summary>
        /// this method return index for this network in Galaxy parameters 
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static int getIndexOfgalaxyModule(int number)
        {
            int[] readerAdresses = { 100, 101, 102, 103, 104, 105, 106, 107, 200, 201, 202, 203, 204, 205, 206, 207, 300, 301, 302, 303, 304, 305, 306, 307, 400, 401, 402, 403, 404, 405, 406, 407 };

            // Reverses galaxyModule: 200 sits at position 8, so 9 is returned. An unknown address
            // is logged and returned as -1.
            int index = Array.IndexOf(readerAdresses, number);

            if (index == -1)
            {
                LogsTools.AddLogToFile("nie znaleziono" + number);
                return index;
            }
            else
            {
                return index + 1;
            }
        }

        #endregion

        #region GALAXY PERIPHERAL ADDRESS

        /// <summary>
        /// Puts the reader number after the module address as one more digit: module 9 and reader 3
        /// give 200 * 10 + 3 = 2003. readerNumber is not range-checked, and an unknown module gives
        /// 0.
        /// </summary>
        public static int galaxyReaderAddress(int moduleNumber, int readerNumber)
        {
            int index = moduleNumber - 1;
            int[] addresses = { 100, 101, 102, 103, 104, 105, 106, 107, 200, 201, 202, 203, 204, 205, 206, 207, 300, 301, 302, 303, 304, 305, 306, 307, 400, 401, 402, 403, 404, 405, 406, 407 };
            if (index >= 0 && index < 32)
            {
                return addresses[index]*10 + readerNumber;
            }

            return 0;
        }

        #endregion

        #region  GALAXY INPUT ADDRESS

      

        /// <summary>
        /// index is zero-based and galaxy must not be null. In both layouts an out-of-range index
        /// is logged and gives -1.
        /// </summary>
        public static int GetDetectorNumber(int index, Galaxy galaxy)
        {
            if (galaxy.Sw3_8IsOn)
            {
               return getNumberForSw3_8on(index);
            }
            else
            {
                return getNumberForSw3_8off(index);
            }

        }

        private static int getNumberForSw3_8on(int index)
        {
            // 0 to 7 give 1001 to 1008, and 8 to 15 give 11 to 18. From 16 to 519, each 128
            // positions after the first 8 form a module, each 8 positions a device, and index % 8
            // plus one is the channel.
            switch (index)
            {
                case 0:
                    return 1001;
                case 1:
                    return 1002;
                case 2:
                    return 1003;
                case 3:
                    return 1004;

                case 4:
                    return 1005;
                case 5:
                    return 1006;
                case 6:
                    return 1007;
                case 7:
                    return 1008;

                case 8:
                    return 11;
                case 9:
                    return 12;
                case 10:
                    return 13;
                case 11:
                    return 14;
                case 12:
                    return 15;
                case 13:
                    return 16;
                case 14:
                    return 17;
                case 15:
                    return 18;

                default:
                    if (index >= 16 && index < 520)
                    {
                        // Example: index 16 gives module 1, device 1 and channel 1, so 1011. Index
                        // 136 starts module 2 as 2001, and index 519 gives 4158.
                        int module = ((index - 8) / (16 * 8)) + 1;
                        int device = ((index - 8 - (module - 1)*16*8) / 8);
                        int channel = (index % 8) + 1;

                        return module*1000 + device*10 + channel;
                   }
                   else
                   {
                       LogsTools.AddLogToFile("GALAXY PROTOCOL detector address out of range");
                       return -1;
                   }
            }
          
        }

        private static int getNumberForSw3_8off(int index)
        {
            // Here all of the first 16 positions fall in module 1 (1001 to 1008, then 1011 to
            // 1018), and the computed range ends at 511.
            switch (index)
            {
                case 0:
                    return 1001;
                case 1:
                    return 1002;
                case 2:
                    return 1003;
                case 3:
                    return 1004;
                case 4:
                    return 1005;
                case 5:
                    return 1006;
                case 6:
                    return 1007;
                case 7:
                    return 1008;

                case 8:
                    return 1011;
                case 9:
                    return 1012;
                case 10:
                    return 1013;
                case 11:
                    return 1014;
                case 12:
                    return 1015;
                case 13:
                    return 1016;
                case 14:
                    return 1017;
                case 15:
                    return 1018;

                default:
                    if (index >= 16 && index < 512)
                    {
                        // Adding 8 moves every later detector one device up compared with the
                        // switched-on layout. Index 16 becomes 24 and gives 1021; index 511
                        // becomes 519 and gives 4158.
                        index = index + 8;
                        int module = (((index - 8) / (16 * 8)) + 1);
                        int device = ((index - 8 - (module - 1) * 16*8) / 8);
                        int channel = (index % 8) + 1;

                        return module * 1000 + device * 10 + channel;
                    }
                    else
                    {
                        LogsTools.AddLogToFile("GALAXY PROTOCOL detector address out of range");
                        return -1;
                    }
            }
           
        }

#endregion

        #region GALAXY GET USER/ MENU CHOICE / KEYBOARD

        /// <summary>
        /// Three-digit address prefixes compared by IsValidInputForGalaxy96;
        /// IsValidInputForGalaxy48 uses only the first six, 100 to 105.
        /// </summary>
        private static String[] validAddressForGalaxySmallCentral =
        {
            "100", "101", "102", "103", "104", "105", "200", "201", "202", "203", "204", "205"
        };

        //Available Keypad//
         public static readonly Dictionary<int, string> avaibleKeyPad = new Dictionary<int, string>
        {
             {0, "10"},
              {1, "11"},
              {2, "12"},
              {3, "15"},
              {4, "16"},
              {5, "17"},
              {6, "18"},
              {7, "19"},
              {8, "20"},
              {9, "21"},
              {10, "22"},
              {11, "23"},
              {12, "24"},
              {13, "25"},
              {14, "26"},
              {15, "29"},
              {16, "30"},
              {17, "31"},
              {18, "32"},
              {19, "33"},
              {20, "34"},
              {21, "35"},
              {22, "36"},
              {23, "39"},
              {24, "40"},
              {25, "41"},
              {26, "42"},
              {27, "43"},
              {28, "44"},
              {29, "45"},
              {30, "46"},
              {31, "49"},

    };


        public static Dictionary<int, string> GetTempCode()
        {
            // Key 255 holds the translated PIN change label, followed by keys 0 to 99 with
            // two-digit text (7 gives "07"), for 101 entries in all.
            Dictionary<int, string> temp = new Dictionary<int, string> { { 255, Translation.dictionary.Instance["PIN Change"] } };
            for (int i = 0; i <= 99; i++)
            {
                temp.Add(i, i.ToString().PadLeft(2, '0'));
            }

            return temp;

        }

        public static Dictionary<int, string> GetMenuOption()
        {
           // Key 255 holds the translated off label, followed by keys 17 to 60 in sequence, 45
           // entries in all. The keys differ from the numbers written inside the label strings.
           return new Dictionary<int, string>
            {
                {255, Translation.dictionary.Instance["Tag Link OFF"]},
                {17, Translation.dictionary.Instance["11=OMIT ZONES"]},
                {18, Translation.dictionary.Instance["12=TIMED SET"]},
                {19, Translation.dictionary.Instance["13=PART SET"]},
                {20, Translation.dictionary.Instance["14=FORCED SET"]},
                {21, Translation.dictionary.Instance["15=CHIME"]},
                {22, Translation.dictionary.Instance["16=INSTANT SET"]},
                {23, Translation.dictionary.Instance["17=SILENT PART"]},
                {24, Translation.dictionary.Instance["18=HOME SET"]},
                {25, Translation.dictionary.Instance["19=ALL SET"]},
                {26, Translation.dictionary.Instance["21=DISPLAY ZONES"]},
                {27, Translation.dictionary.Instance["22=DISPLAY LOG"]},
                {28, Translation.dictionary.Instance["23=SYSTEM"]},
                {29, Translation.dictionary.Instance["24=PRINT"]},
                {30, Translation.dictionary.Instance["25=ACCESS DOORS"]},
                {31, Translation.dictionary.Instance["31=WALK TEST"]},
                {32, Translation.dictionary.Instance["32=OUTPUTS"]},
                {33, Translation.dictionary.Instance["41=TIME/DATE"]},
                {34, Translation.dictionary.Instance["42=CODES"]},
                {35, Translation.dictionary.Instance["43=SUMMER"]},
                {36, Translation.dictionary.Instance["44=TRACE"]},
                {37, Translation.dictionary.Instance["45=TIMER CONTROL"]},
                {38, Translation.dictionary.Instance["46=GROUP OMIT"]},
                {39, Translation.dictionary.Instance["47=REMOTE ACCESS"]},
                {40, Translation.dictionary.Instance["48=ENG. ACCESS"]},
                {41, Translation.dictionary.Instance["49=DATELOCK"]},
                {42, Translation.dictionary.Instance["51=PARAMETERS"]},
                {43, Translation.dictionary.Instance["52=PROGRAM ZONE"]},
                {44, Translation.dictionary.Instance["53=PROGRAM O/P"]},
                {45, Translation.dictionary.Instance["54=LINKS"]},
                {46, Translation.dictionary.Instance["55=SOAK"]},
                {47, Translation.dictionary.Instance["56=COMMUNICATION"]},
                {48, Translation.dictionary.Instance["57=SYSTEM PRINT"]},
                {49, Translation.dictionary.Instance["58=KEYPAD"]},
                {50, Translation.dictionary.Instance["59=QUICK MENU"]},
                {51, Translation.dictionary.Instance["61=DIAGNOSTICS"]},
                {52, Translation.dictionary.Instance["62=FULL TEST"]},
                {53, Translation.dictionary.Instance["63=OPTIONS"]},
                {54, Translation.dictionary.Instance["64=ASSEMBLE ZONE"]},
                {55, Translation.dictionary.Instance["65=TIMERS"]},
                {56, Translation.dictionary.Instance["66=PRE-CHECK"]},
                {57, Translation.dictionary.Instance["67=REMOTE RESET"]},
                {58, Translation.dictionary.Instance["68=MENU ACCESS"]},
                {59, Translation.dictionary.Instance["69=ACCESS CNTRL"]},
                {60, Translation.dictionary.Instance["71=SPI KEY"]}
            };
        }

        public static Dictionary<int, string> GetKeyPad(int number)
        {
            // number must lie between 0 and 32. Keys 0 to number - 1 are copied from
            // avaibleKeyPad, which has keys 0 to 31, so a larger number throws
            // KeyNotFoundException. Key 255 and keys 32 and 33 are always added; number 2 gives
            // 255, 0, 1, 32 and 33.
            Dictionary<int, string> tempList = new Dictionary<int, string> {{255, "**"}};
            for (int i = 0; i < number; i++)
            {
                string temp = avaibleKeyPad[i];
                tempList.Add(i, temp);
            }

            tempList.Add(32, "50");
            tempList.Add(33, "51");

            return tempList;
        }

        public static Dictionary<int, string> GetLevel()
        {
            return new Dictionary<int, string>
            {
                {0, "1.0"},
                {1, "2.1"},
                {2, "2.2"},
                {3, "2.3"},
                {4, "2.4"},
                {5, "2.5"},
                {6, "3.6"}
            };
        }

        public static Dictionary<int, string> GetSchedule(int number)
        {
            // Key 0 holds the translated None label, and keys 1 to number carry their own number
            // as text; a number below 1 leaves only key 0.
            var tmp = new Dictionary<int, string> {{0, Translation.dictionary.Instance["None"]}};
            for (int i = 1; i <= number; i++)
            {
                tmp.Add(i, i.ToString());
            }

            return tmp;
        }

        public static Dictionary<int, string> GetTemplate(int number)
        {
            // Built the same way as GetSchedule.
            var tmp = new Dictionary<int, string> { { 0, Translation.dictionary.Instance["None"] } };
            for (int i = 1; i <= number; i++)
            {
                tmp.Add(i, i.ToString());
            }

            return tmp;
        }
#endregion

        #region  CHECK IF INPUTS ARE VALID WITH GALAXY PARAMETERS

    

        public static bool IsValidInputForGalaxy48(int detectorNumber, Galaxy galaxy)
        {
            // detectorNumber is one-based. The address is padded to four digits and its first
            // three are compared with 100 to 105. Detector 1 gives 1001 and "100", so true; with
            // Sw3_8IsOn, detector 9 gives 11, "0011" and "001", so false. An out-of-range -1
            // becomes "00-1", whose prefix "00-" fails.
            int number = GetDetectorNumber(detectorNumber - 1, galaxy);
            string checkTemp = number.ToString().PadLeft(4, '0').Substring(0, 3);
            return validAddressForGalaxySmallCentral.Take(6).Contains(checkTemp);    
        }

        public static bool IsValidInputForGalaxy96(int detectorNumber, Galaxy galaxy)
        {
            int number = GetDetectorNumber(detectorNumber - 1, galaxy);
            string checkTemp = number.ToString().PadLeft(4, '0').Substring(0, 3);
            // Same test as IsValidInputForGalaxy48, but against all twelve prefixes, which adds
            // 200 to 205.
            return validAddressForGalaxySmallCentral.Contains(checkTemp);
        }

        public static bool IsValidInputForGalaxy256(int detectorNumber, Galaxy galaxy)
        {
            int number = GetDetectorNumber(detectorNumber - 1, galaxy);
            // module takes the number below 1000 divided by 10, and channel takes the thousands
            // digit. With Sw3_8IsOn, addresses 11 to 18 give channel 0 and module 1 and pass.
            // Otherwise channel must be 1 or 2 and module 0 to 15, so 2034 passes and 3001 fails;
            // -1 gives channel 0 and fails.
            int module = number%1000/10;
            int channel = number/1000;
          if (channel == 0 && module == 1 && galaxy.Sw3_8IsOn)
            {
                return true;
            }
            bool c = channel >= 1 && channel <= 2;
            bool m = module >= 0 && module <= 15;
            return c && m;
        }

        public static bool IsValidInputForGalaxy520(int detectorNumber, Galaxy galaxy)
        {
            int number = GetDetectorNumber(detectorNumber - 1, galaxy);
            // Same as IsValidInputForGalaxy256, except that channel may reach 4, so 3001 and 4158
            // also pass.
            int module = number % 1000 / 10;
            int channel = number / 1000;
            if (channel == 0 && module == 1 && galaxy.Sw3_8IsOn)
            {
                return true;
            }
            bool c = channel >= 1 && channel <= 4;
            bool m = module >= 0 && module <= 15;
            return c && m;
        }

#endregion

        #region GALAXY UPDATE/readPersons


        public static void updatePerson(GalaxyPersonel gp, byte[] data)
        {
            GalaxyPersonel tmp = gp;
            //find start of pierwsza ramka <XUR>?00000?GBB?GAA?L?COD?ST?REMOTE?CODE?
            //?<<1C,1C,1C,6,141,139,129,146,255,255,129,146,25,37,1,0,141,48,48,48,130,2,49,36,1,28,128,10,128>
            int[] indexs = indexOfUserFrame(data);
            // indexOfUserFrame returns null unless the frame has the three-byte prefix, a 0x2a
            // marker at position 5, 6 or 7, and length bytes whose spans fit inside data; on null,
            // no field is written.
            if (indexs != null)
            {
                if (indexs.Length == 4)
                {
                    // The user number digits lie between offset 4 and the marker, for example two
                    // bytes at 4 and 5 when the marker is at 6. If they don't parse as an integer,
                    // no field is updated.
                    byte[] userNumberTemp = GenericStatic.SubArray<byte>(data, 4, indexs[0] - 4);
                    int number = 0;
                    if (Int32.TryParse(System.Text.Encoding.Default.GetString(userNumberTemp), out number))
                    {
                        // indexs[1] is always the marker plus 8, so this count is 7: the status
                        // block read by the group A and B, level, schedule, duress, menu choice,
                        // group choice and dual helpers.
                        int tmpCodeIndex = indexs[1] - (indexs[0] + 1);
                        byte[] userStatus = GenericStatic.SubArray<byte>(data, (indexs[0] + 1), tmpCodeIndex);
                        // The code length byte counts itself, so the code is the data[indexs[1]] -
                        // 1 bytes after it. A length byte of 0 gives -1, which leaves the code
                        // empty and writes a console message.
                        int tmpCardIndex = data[indexs[1]] - 1;
                        byte[] userCode = new byte[0];
                        if (tmpCardIndex >= 0)
                        {
                                                userCode = GenericStatic.SubArray<byte>(data, (indexs[1] + 1), tmpCardIndex);

                                        }
                        else
                        {
                            Console.WriteLine("index jest mniejszy od 0");
                        }

                        // This length byte also counts itself. indexOfUserFrame has already
                        // checked that it is at least 1, so the count is never negative.
                        int tmpNameIndex = data[indexs[2]] - 1;
                        byte[] userName = GenericStatic.SubArray<byte>(data, (indexs[2] + 1), tmpNameIndex);
                        //czas ekspiracji
                        byte[] userAdditionalParameters = GenericStatic.SubArray<byte>(data, (indexs[3] + 1), 13);
                        // The 13 bytes after indexs[3] hold the temp code at 0, a six-byte card
                        // number at 1 to 6, max function at 7, max keypad at 8, group D at 9,
                        // group C at 10, the dual flags at 11 and the template at 12.
                        byte[] userCardNumber = readUserCardNumberByteFormat(userAdditionalParameters);
                        //Bb | GroupB
                        tmp.cardNumber = convertByteArrayToCardNumber(userCardNumber);
                        // Schedule and template are stored as the raw byte plus one, so a raw 0
                        // becomes 1.
                        tmp.groupB = readUserGroupB(userStatus);
                        //Aa | GroupA
                        tmp.groupA = readUserGroupA(userStatus);
                        //L | Level
                        tmp.level = readUserLevel(userStatus);
                        //S | Schedule
                        tmp.schedule = (byte) (readUserSchedule(userStatus) + 1);
                        //Name
                        tmp.Name = readUserName(userName);
                        //CODE
                        tmp.Password = readUserCode(userCode);
                        //RC | Temp Code
                        tmp.tempCode = readTempUserCode(userAdditionalParameters);
                        //Max Functionality
                        tmp.maxFunction = readMaxFunction(userAdditionalParameters);
                        // Max Keypad
                        tmp.maxKeypad = readMaxKeypad(userAdditionalParameters);
                        //Dd | GroupD
                        tmp.groupD = readUserGroupD(userAdditionalParameters);
                        //Cc | GroupC
                        tmp.groupC = readUserGroupC(userAdditionalParameters);
                        //Template
                        tmp.template = (byte) (readUserSzablon(userAdditionalParameters) + 1);
                        //Dr| Duress
                        tmp.duress = readUserDuress(userStatus);
                        //Mu | Menu Choice
                        tmp.menuChoice = readUserMenuChoice(userStatus);
                        //Gu | Group Choice
                        tmp.groupChoice = readUserGroupChoice(userStatus);
                        //O | dual
                        tmp.dual = readUserDual(userStatus);
                        //F | Dual Focus
                        tmp.dualFocus = readUserDualFocus(userAdditionalParameters);
                        //N | Dual Access
                        tmp.dualAccess = readUserDualAccess(userAdditionalParameters);
                        //usuwane bity
                        if (data.Length > (indexs[0] + 29))
                        {
                            // The RF flag is read at a fixed 29 bytes after the marker, whatever
                            // the code and name lengths are, and only when the frame reaches that
                            // far.
                            tmp.hasRfSet = readUserRfStatus(data[indexs[0] + 29]);
                        }
                        else
                        {
                            Console.WriteLine("RF ERROR");
                        }
                        //bite do ignorowania

                    }
                }
            }
        }

        
        /// <summary>
        /// Reads the bytes as packed decimal pairs, with the last byte least significant: each
        /// byte's hex text is parsed as a decimal number. Bytes {0x00, 0x00, 0x12, 0x34, 0x56,
        /// 0x78} give 78 + 56·100 + 34·10^4 + 12·10^6 = 12345678. A byte containing a hex letter,
        /// such as 0x1A, makes Convert.ToInt32 throw.
        /// </summary>
        private static long convertByteArrayToCardNumber(byte[] data)
        {

            long result = 0;
            for (int i = 0; i < data.Length; i++)
            {
                int tmp = Convert.ToInt32(data[data.Length - (i + 1)].ToString("X"));

                result += (long)(tmp * Math.Pow(10, (i * 2)));
            }
            return result;
        }
        /// <summary>
        /// Pads the decimal text to 12 digits and turns each digit pair into one byte by reading it
        /// as hex, filling the array from the end. 12345678 becomes "000012345678", giving card[5]
        /// = 0x00, card[3] = 0x12 and card[0] = 0x78. A value longer than 12 digits keeps only its
        /// first 12, and a negative value makes the conversion throw.
        /// </summary>
        private static byte[] convertLongCardNumberToByteArray(long number)
        {
            byte[] card = new byte[6];
            string numberText = number.ToString().PadLeft(12, '0');
            for (int i = 0; i < card.Length; i++)
            {
                int index = card.Length - (1 + i);
                int j = i * 2;
                int tmpNumber = Convert.ToInt32(numberText[j].ToString() + numberText[j + 1].ToString(), 16);
                card[index] = (byte)tmpNumber;
            }
            return card;
        }
        public static int readConfigAck(byte[] data)
        {
            return 0;
        }

        public static int readUserNumber(byte[] data)
        {
            if (data != null && data.Length > 10)
            {

                // Needs more than 10 bytes and the same prefix at positions 1 to 3 that
                // indexOfUserFrame checks. The number is made of the one to three digit bytes from
                // offset 4 up to the 0x2a marker. Without a marker, or with another prefix, 0 is
                // returned; non-digit bytes make Convert.ToInt32 throw.
                if (data[1] == 0x58 && data[2] == 0x55 && data[3] == 0x52)
                {
                    byte[] userNumberTemp = null;
                    //sprawdz index;
                    if (data[5] == 0x2a)//1 cyfra
                    {
                        userNumberTemp = GenericStatic.SubArray<byte>(data, 4, 1);
                    }
                    else if (data[6] == 0x2a) // 2 cyfry
                    {
                        userNumberTemp = GenericStatic.SubArray<byte>(data, 4, 2);
                    }else if (data[7] == 0x2a) // 3 cyfry
                    {
                        userNumberTemp = GenericStatic.SubArray<byte>(data, 4, 3);
                    }
                    

                    if (userNumberTemp != null)
                        return Convert.ToInt32(System.Text.Encoding.Default.GetString(userNumberTemp));
                }      
                
            }
            return 0;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="data"></param>
        /// <returns>Array with indexs 0.1 user frame 
        /// 0 start indix
        /// 1 StartIndex + LENGHTCODE
        /// 2 StartIndex + LENGHTCODE + LENGHTCARD
        /// 3 End Index of Data</returns>
        private static Int32[] indexOfUserFrame(byte[] data)
        {
            List<int> indexs = new List<int>();
            if (data != null && data.Length > 20)
            {

                if (data[1] == 0x58 && data[2] == 0x55 && data[3] == 0x52)
                {

                    //sprawdz index;
                    if (data[5] == 0x2a)//1 cyfra
                    {
                        indexs.Add(5);
                    }
                    else if (data[6] == 0x2a) // 2 cyfry
                    {
                        indexs.Add(6);
                    }
                    else if (data[7] == 0x2a) // 3 cyfry
                    {
                        indexs.Add(7);
                    }
                    if (indexs.Count == 1)
                    {
                        // The code length byte sits a fixed 8 bytes after the marker, past the
                        // seven status bytes; for a marker at 6 it is at 14.
                        int codeLengthIndex = indexs[0] + 8;
                        if (data.Length > codeLengthIndex)
                        {
                            indexs.Add(codeLengthIndex); // dlugosc kodu

                            // The next length byte lies one past the code length position plus its
                            // value: a code length of 5 at position 14 puts it at 20.
                            int cardLengthIndex = data[codeLengthIndex] + codeLengthIndex + 1;
                            if (data.Length > cardLengthIndex)
                            {
                                indexs.Add(cardLengthIndex);// dlugosc karty
                                // Here the name's length byte also counts itself, so nameEndIndex is
                                // the last name byte.
                                int nameEndIndex = data[cardLengthIndex] + cardLengthIndex;
                                // The last condition leaves room for the 13 parameter bytes that
                                // updatePerson reads from nameEndIndex + 1. Requiring nameEndIndex
                                // to be above indexs[2] also makes that length byte at least 1.
                                if ((6 < indexs[1]) && (indexs[0] < indexs[1])
                                    && (indexs[1] < indexs[2])
                                    && (indexs[2] < nameEndIndex)
                                    && (data.Length > nameEndIndex + 13))
                                {
                                    indexs.Add(nameEndIndex);//dlugosc nazwy
                                    return indexs.ToArray();
                                }
                            }
                        }

                    }
                }
            }
            return null;
        }

        private static byte readUserGroupB(byte[] data)
        {
            // Status block layout as read by these helpers: byte 0 is group B, 1 is group A, 2
            // holds the group choice flag, 3 holds the level and duress, 4 the menu choice, 5 the
            // schedule and 6 the dual flag.
            if (data != null && data.Length >= 6)
            {
                return data[0];
            }

            return 0;
        }

        private static byte readUserGroupA(byte[] data)
        {

            if (data != null && data.Length >= 6)
            {
                return data[1];
            }

            return 0;
        }

        private static byte readUserLevel(byte[] data)
        {
            if (data != null && data.Length >= 6)
            {
                // Only the low three bits form the level, 0 to 7; 0x85 gives 5, while
                // readUserDuress asks IsBitSet(7) of the same byte.
                return (byte) (data[3] & 7);
            }
            return 0;

        }

        private static byte readUserSchedule(byte[] data)
        {
            if (data != null && data.Length >= 6)
            {
                // Raw schedule byte; updatePerson stores it plus one.
                return data[5];
            }
            return 0;
        }

        private static string readUserName(byte[] data)
        {
            // Name and code bytes are decoded with the platform's default encoding, so any
            // non-ASCII bytes decode according to that setting.
            return System.Text.Encoding.Default.GetString(data);
        }
        private static string readUserCode(byte[] data)
        {
            return System.Text.Encoding.Default.GetString(data);
        }
        private static byte readTempUserCode(byte[] data)
        {
            // The parameter helpers accept only an exact 13-byte block and return 0 otherwise;
            // byte 0 is the temporary code.
            if (data.Length == 13)
            {
                return data[0];
            }

            return 0;
        }
        private static byte readMaxFunction(byte[] data)
        {
            if (data.Length == 13)
            {
                return data[7];
            }

            return 0;
        }

        private static byte[] readUserCardNumberByteFormat(byte[] data)
        {
            // Bytes 1 to 6 of the block are the card number that convertByteArrayToCardNumber
            // decodes; a block of any other size gives null.
            if (data.Length == 13)
            {
                return GenericStatic.SubArray<byte>(data, 1, 6);
            }

            return null;
        }
        private static byte readMaxKeypad(byte[] data)
        {
            if (data.Length == 13)
            {
                return data[8];
            }

            return 0;
        }

       

        private static byte readUserGroupD(byte[] data)
        {

            if (data.Length == 13)
            {
                return data[9];
            }

            return 0;
        }


        private static byte readUserGroupC(byte[] data)
        {

            if (data.Length == 13)
            {
                return data[10];
            }

            return 0;
        }

     

        private static byte readUserSzablon(byte[] data)
        {
            // Raw template byte; updatePerson stores it plus one.
            if (data.Length == 13)
            {
                return data[12];
            }

            return 0;
        }
        private static bool readUserDualFocus(byte[] data)
        {
            if (data.Length == 13)
            {
                // Byte 11 carries two flags: IsBitSet(0) gives dual focus and IsBitSet(1) gives
                // dual access.
                return data[11].IsBitSet(0);
            }
            return false;
        }
        private static bool readUserDualAccess(byte[] data)
        {
            if (data.Length == 13)
            {
                return data[11].IsBitSet(1);
            }
            return false;
        }

        private static bool readUserRfStatus(byte data)
        {
            // Any byte from 0x80 up counts as RF set, so only the top bit decides and the lower
            // seven bits are ignored.
            if (data >= 0x80)
            {
                return true;
            }

            return false;
        }

        private static bool readUserDuress(byte[] data)
        {
            if (data.Length > 3)
            {
                // Uses IsBitSet(7) on status byte 3, whose low three bits readUserLevel reads as
                // the level.
                return data[3].IsBitSet(7);
            }
            else
            {
                return false;
            }
        }

        private static bool readUserMenuChoice(byte[] data)
        {
            if (data.Length > 4)
            {
                return data[4].IsBitSet(0);
            }
            else
            {
                return false;
            }
        }

        private static bool readUserDual(byte[] data)
        {
            if (data.Length > 6)
            {
                return data[6].IsBitSet(0);
            }
            else
            {
                return false;
            }
        }
        private static bool readUserGroupChoice(byte[] data)
        {
            if (data.Length >= 2)
            {
                // Uses IsBitSet(0) on status byte 2; updatePerson always passes the seven-byte
                // status block, so index 2 exists there.
                return data[2].IsBitSet(0);
            }
            else
            {
                return false;
            }
        }

        #endregion
     

    }
}
