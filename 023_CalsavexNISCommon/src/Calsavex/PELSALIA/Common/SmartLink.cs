/*
 * Wraps the native smartdll.dll library for doors, relays, inputs, controllers, alarm systems and
 * cards. Commands are text frames that BuildCommand assembles from SmartLinkCommandParam
 * name=value pieces. They are sent through SendData or SendDataPicture, and the native int return
 * comes back to callers as a result code, alongside any reply text. ConnectAndLogin calls Connect
 * and logs in only when Connect returns 0. The list methods work differently: they name a file
 * through SetListName or ShowAllCard, call a native Show* function, then read that file back as
 * tab-split rows and delete it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

namespace Calsavex.NIS.Common
{
    public class SmartLink
    {
        /// <summary>
        /// Most imports bind by exact export name with stdcall and ANSI strings. Each returns an
        /// int status, which the wrappers below pass back unchanged rather than throwing.
        /// </summary>
        [DllImport("smartdll.dll", EntryPoint = "Connect", ExactSpelling = true,
           CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Connect(
            int theSmartlinkTag,
            [MarshalAs(UnmanagedType.LPStr)]
            string theIpAddress
            );

        [DllImport("smartdll.dll", EntryPoint = "Disconnect", ExactSpelling = true,
           CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int Disconnect();

        /// <summary>
        /// theLengthReceive goes in by reference, and pData receives the reply text. Callers here
        /// start the length at the StringBuilder's capacity: 1024 for login, 256 for ordinary
        /// commands and 2048 for card data.
        /// </summary>
        [DllImport("smartdll.dll", EntryPoint = "SendData",
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Ansi)]
        public static extern int SendData(
            int theLengthSend,
            [MarshalAs(UnmanagedType.LPStr)]
            string theBufferSend,
            ref int theLengthReceive,
            StringBuilder pData
            );

        /// <summary>
        /// Takes the same arguments as SendData plus a file path in picture. No CallingConvention
        /// or CharSet is given, so the platform defaults for DllImport apply.
        /// </summary>
        [DllImport("smartdll.dll", EntryPoint = "SendDataPicture")]
        public static extern int SendDataPicture(
            int theLengthSend,
            [MarshalAs(UnmanagedType.LPStr)]
            string theBufferSend,
            ref int theLengthReceive,
            StringBuilder pData,
            [MarshalAs(UnmanagedType.LPStr)]
            string picture
            );
        
        /// <summary>
        /// Used only by GetKantechEventString, which passes a 256-character buffer and a starting
        /// message length of -1.
        /// </summary>
        [DllImport("smartdll.dll", EntryPoint = "GetMessageData")]
        public static extern int GetMessageData(int nBufferSize, ref int nMessageLength, StringBuilder theMessage);

        [DllImport("smartdll.dll", EntryPoint = "About",
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Ansi)]
        public static extern int About();

        [DllImport("smartdll.dll", EntryPoint = "GetErrorCodeText",
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Ansi)]
        public static extern int GetErrorCodeText(
            int theErrorCode,
            ref int theLengthReceive,
            StringBuilder pData
            );

        [DllImport("smartdll.dll", EntryPoint = "GetServerState",
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Ansi)]
        public static extern int GetServerState();

        [DllImport("smartdll.dll", EntryPoint = "GetLoginState",
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Ansi)]
        public static extern int GetLoginState();

        [DllImport("smartdll.dll", EntryPoint = "GetSmartLinkState",
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall,
            CharSet = CharSet.Ansi)]
        public static extern int GetSmartLinkState();

        /// <summary>
        /// Each Show* import takes an id by reference. The list methods below pass in the value
        /// returned by SetListName and ignore both the return and the updated id, reading the named
        /// file instead.
        /// </summary>
        [DllImport("smartdll.dll", EntryPoint = "ShowDoor", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ShowDoor(ref int selectedId);

        [DllImport("smartdll.dll", EntryPoint = "ShowRelay", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ShowRelays(ref int selectedId);

        [DllImport("smartdll.dll", EntryPoint = "ShowInput", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ShowInputs(ref int selectedId);

        [DllImport("smartdll.dll", EntryPoint = "ShowController", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ShowControlers(ref int selectedId);

        [DllImport("smartdll.dll", EntryPoint = "ShowOutput", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ShowOutputs(ref int selectedId);
        
        [DllImport("smartdll.dll", EntryPoint = "ShowAlarmSystem", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ShowAlarmSystem(ref int selectedId);

        [DllImport("smartdll.dll", EntryPoint = "ShowCardAccessGroup", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ShowCardAccessGroup(ref int selectedId);

        [DllImport("smartdll.dll", EntryPoint = "ShowCardType", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ShowCardType(ref int selectedId);

        [DllImport("smartdll.dll", EntryPoint = "EnableViewActivity", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int EnableViewActivity();

        [DllImport("smartdll.dll", EntryPoint = "GetComponentDescription", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int GetComponentDescription(ref int theLengthReceive, StringBuilder theDescription, ref int id);

        [DllImport("smartdll.dll", EntryPoint = "ShowAllCard", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ShowAllCard([MarshalAs(UnmanagedType.LPStr)] string theBufferSend, int id);

        /// <summary>
        /// Takes a file path, its length and a separator as an int character code. The list methods
        /// call it before the matching Show* function so that both refer to the same file.
        /// </summary>
        [DllImport("smartdll.dll", EntryPoint = "SetListName", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int SetListName([MarshalAs(UnmanagedType.LPStr)] string theName, int theSize, int theSeparator);

        [DllImport("smartdll.dll", EntryPoint = "ShowTaskBuilder", ExactSpelling = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        public static extern int ShowTaskBuilder(ref int selectedId);

        /// <summary>
        /// Tab is used for two jobs: it is handed to SetListName as character code 9, and
        /// GetListForFile splits each line on it, so both sides must agree on this value.
        /// </summary>
        static char separator = '\t';

        /// <summary>
        /// Every frame from BuildCommand begins with \x02 and ends with \x03. SmartLinkCommandParam
        /// removes both characters from values, so inside a frame they appear only at its
        /// boundaries.
        /// </summary>
        private const string startCommand = "\x02";
        private const string endCommmand = "\x03";

        /// <summary>
        /// Returns Connect's code when it is nonzero and skips the login. Otherwise it returns the
        /// login SendData code, so 0 means both steps returned 0.
        /// </summary>
        public static int ConnectAndLogin(int tag, string ip, string login, string pass)
        {
            int result = Connect(tag, ip);
            if (result == 0)
            {
                result = LoginToSmartlink(login, pass);
            }

            return result;
        }

        private static int LoginToSmartlink(string login, string pass)
        {
            string command = GetLoginCommand(login, pass);
            // 1024 serves both as the reply buffer capacity and as the initial receive length
            // passed by reference.
            int res = 1024;
            // Blocks the calling thread for 1.5 seconds before the login frame is sent, so a
            // successful Connect makes ConnectAndLogin take at least that long.
            Thread.Sleep(1500);
            StringBuilder s = new StringBuilder(res);
            // The reply text written into s is discarded; only the native login code reaches the
            // caller.
            return SendData(command.Length, command, ref res, s);
        }

        /// <summary>
        /// The native code is written to res by reference. The returned text is whatever
        /// GetMessageData put into the 256-character buffer, which is an empty string if nothing
        /// was written.
        /// </summary>
        public static string GetKantechEventString(ref int res)
        {
            int nMessageLength = -1;
            StringBuilder s = new StringBuilder(256);
            res = GetMessageData(256, ref nMessageLength, s);
            return s.ToString();
        }

        /// <summary>
        /// Returns one string array per non-empty line, split on the tab separator, and returns an
        /// empty list when the file does not exist. Example: the line "7\tLobby\t1" gives ["7",
        /// "Lobby", "1"].
        /// </summary>
        private static List<string[]> GetListForFile(string fileName)
        {
            List<string[]> retL = new List<string[]>();

            if (File.Exists(fileName))
            {
                // Reads with Encoding.Default unless the file starts with a byte order mark,
                // because detectEncodingFromByteOrderMarks is true.
                using (var streamReader = new StreamReader(fileName, Encoding.Default, true))
                {
                    lock (streamReader)
                    {
                        while (!streamReader.EndOfStream)
                        {
                            string st = streamReader.ReadLine();
                            // Blank lines are skipped; splitting one would add a row holding a
                            // single empty string.
                            if (!string.IsNullOrEmpty(st))
                            {
                                string[] strArr = st.Split(separator);

                                retL.Add(strArr);

                            }

                        }
                    }
                }

                // The file is deleted after it is read. A later call whose native step writes no
                // file therefore returns an empty list instead of stale rows.
                File.Delete(fileName);
            }
            return retL;

        }
        /// <summary>
        /// Names the output file, calls ShowDoor, then parses the file. GetRelays through
        /// GetCardType repeat these three steps with their own file names, so each list type uses a
        /// separate file in the application's base directory.
        /// </summary>
        public static List<string[]> GetDoors()
        {
            int res = 0;
            // The path is the AppDomain base directory followed by a backslash and the fixed name,
            // and its length in characters is what SetListName receives.
            string fileName = AppDomain.CurrentDomain.BaseDirectory + @"\" + @"doors";
            res = SetListName(fileName, fileName.Length, separator);

            // The return value and the updated selectedId are both ignored; the result of this
            // method comes only from the file.
            ShowDoor(ref res);

            return GetListForFile(fileName);
        }

        public static List<string[]> GetRelays()
        {
            int res = 0;
            string fileName = AppDomain.CurrentDomain.BaseDirectory + @"\" + @"relays";
            res = SetListName(fileName, fileName.Length, separator);

            ShowRelays(ref res);

            return GetListForFile(fileName);
        }

        public static List<string[]> GetInputs()
        {
            int res = 0;
            string fileName = AppDomain.CurrentDomain.BaseDirectory + @"\" + @"inputs";
            res = SetListName(fileName, fileName.Length, separator);

            ShowInputs(ref res);

            return GetListForFile(fileName);
        }

        public static List<string[]> GetControlers()
        {
            int res = 0;
            string fileName = AppDomain.CurrentDomain.BaseDirectory + @"\" + @"controlers";
            res = SetListName(fileName, fileName.Length, separator);

            ShowControlers(ref res);

            return GetListForFile(fileName);
        }

        public static List<string[]> GetOutputs()
        {
            int res = 0;
            string fileName = AppDomain.CurrentDomain.BaseDirectory + @"\" + @"outputs";
            res = SetListName(fileName, fileName.Length, separator);
            ShowOutputs(ref res);
            return GetListForFile(fileName);
        }

        public static List<string[]> GetAlarmSystems()
        {
            int res = 0;
            string fileName = AppDomain.CurrentDomain.BaseDirectory + @"\" + @"alarms";
            res = SetListName(fileName, fileName.Length, separator);

            ShowAlarmSystem(ref res);
            return GetListForFile(fileName);
        }

        /// <summary>
        /// Uses ShowAllCard with the path and id 0 instead of SetListName, so no separator is
        /// passed here. Rows are still split on tab when the file is read.
        /// </summary>
        public static List<string[]> GetCards()
        {
            string fileName = AppDomain.CurrentDomain.BaseDirectory + @"\" + @"cards";
            ShowAllCard(fileName, 0);

            return GetListForFile(fileName);
        }

        public static List<string[]> GetCardAccessGroup()
        {
            int res = 0;
            string fileName = AppDomain.CurrentDomain.BaseDirectory + @"\" + @"cardaccessgroup";
            res = SetListName(fileName, fileName.Length, separator);

            ShowCardAccessGroup(ref res);

            return GetListForFile(fileName);
        }

        public static List<string[]> GetCardType()
        {
            int res = 0;
            string fileName = AppDomain.CurrentDomain.BaseDirectory + @"\" + @"cardtype";
            res = SetListName(fileName, fileName.Length, separator);

            ShowCardType(ref res);
            return GetListForFile(fileName);
        }

        /// <summary>
        /// Concatenates the pieces in list order between the two framing characters. Example:
        /// ("Command","DoorStatus") and ("DoorID","5") give
        /// "\x02Command=DoorStatus\x1CDoorID=5\x1C\x03". An empty list gives just "\x02\x03".
        /// </summary>
        public static string BuildCommand(List<SmartLinkCommandParam> commandParams)
        {
            StringBuilder result = new StringBuilder();
            result.Append(startCommand);
            foreach (var v in commandParams)
            {
                result.Append(v.Result);
            }
            result.Append(endCommmand);
            return result.ToString();
        }

        /// <summary>
        /// The status queries GetDoorStatus through GetRelayStatus return the reply text from the
        /// 256-character buffer and put the native code in result.
        /// </summary>
        public static string GetDoorStatus(int id, ref int result)
        {
            return SendData(GetDoorStatusCommand(id), ref result);
        }

        public static string GetInputStatus(int id, ref int result)
        {
            return SendData(GetInputStatusCommand(id), ref result);
        }

        public static string GetControlerStatus(int id, ref int result)
        {
            return SendData(GetControlerStatusCommand(id), ref result);
        }

        public static string GetAlarmSystemStatus(int id, ref int result)
        {
            return SendData(GetAlarmStatusCommand(id), ref result);
        }

        public static string GetRelayStatus(int id, ref int result)
        {
            return SendData(GetRelayStatusCommand(id), ref result);
        }
        /// <summary>
        /// Looks a card up by integer id under the CardId key, not by card number, and passes path
        /// to the native picture call with a 2048-character reply buffer.
        /// </summary>
        public static string TryToGetPictureFor(int id, ref int result, string path)
        {
            string command = GetPersonPictureCommand(id);
            return SendCardsDataWithPhoto(command, ref result, path);
        }

        /// <summary>
        /// The action methods from here on return only the native code and discard any reply text.
        /// The initial 0 is always replaced, because the SendData wrapper assigns result
        /// unconditionally.
        /// </summary>
        public static int LockDoor(int id)
        {
            int result = 0;
            SendData(GetDoorLockCommand(id), ref result);
            return result;
        }

        public static int UnlockDoor(int id)
        {
            int result = 0;
            SendData(GetDoorUnlockCommand(id), ref result);
            return result;
        }

        /// <summary>
        /// The delay is sent as decimal text under the DoorDelay key; any unit is whatever the
        /// native side expects.
        /// </summary>
        public static int UnlockTempDoor(int id, int delay)
        {
            int result = 0;
            SendData(GetDoorUnlockTempCommand(id, delay), ref result);
            return result;
        }

        public static int DisableDoor(int id)
        {
            int result = 0;
            SendData(GetDisableDoorCommand(id), ref result);
            return result;
        }

        public static int EnableDoor(int id)
        {
            int result = 0;
            SendData(GetEnableDoorCommand(id), ref result);
            return result;
        }

        public static int ReturnToSchedule(int id)
        {
            int result = 0;
            SendData(ReturnToScheduleCommand(id), ref result);
            return result;
        }

        public static int ShuntInput(int id)
        {
            int result = 0;
            SendData(GetShuntInputCommand(id), ref result);
            return result;
        }

        public static int UnshuntInput(int id)
        {
            int result = 0;
            SendData(GetUnshuntInputCommand(id), ref result);
            return result;
        }

        public static int ArmAlarmSystem(int id)
        {
            int result = 0;
            SendData(GetArmAlarmSystemCommand(id), ref result);
            return result;
        }

        public static int DisarmAlarmSystem(int id)
        {
            int result = 0;
            SendData(GetDisarmAlarmSystemCommand(id), ref result);
            return result;
        }
        public static int TurnOnRelay(int id)
        {
            int result = 0;
            SendData(GetTurnOnRelayCommand(id), ref result);
            return result;
        }

        /// <summary>
        /// The delay is sent as decimal text under the RelayDelay key, next to RelayId.
        /// </summary>
        public static int TurnOnTempRelay(int id, int delay)
        {
            int result = 0;
            SendData(GetTurnOnRelayTempCommand(id, delay), ref result);
            return result;
        }

        public static int TurnOffRelay(int id)
        {
            int result = 0;
            SendData(GetTurnOffRelayCommand(id), ref result);
            return result;
        }
        /// <summary>
        /// GetCardInfoPicture, GetCardInfo and GetCardPicture differ only in the Command value. All
        /// three go through SendCardsDataWithPhoto with the caller's path and a 2048-character
        /// reply buffer.
        /// </summary>
        public static string GetCardInfoPicture(string cardNb, ref int result, string path)
        {
            return SendCardsDataWithPhoto(GetCardInfoPictureCommand(cardNb), ref result, path);
        }

        public static string GetCardInfo(string cardNb, ref int result, string path)
        {
            return SendCardsDataWithPhoto(GetCardInfoCommand(cardNb), ref result, path);
        }

        public static string GetCardPicture(string cardNb, ref int result, string path)
        {
            return SendCardsDataWithPhoto(GetCardPictureCommand(cardNb), ref result, path);
        }

        /// <summary>
        /// Unlike add and modify, deletion goes through the plain SendData wrapper with a
        /// 256-character buffer and no path.
        /// </summary>
        public static int DeleteCard(string cardNb)
        {
            int result = 0;
            SendData(DeleteCardCommand(cardNb), ref result);
            return result;
        }

        /// <summary>
        /// Sent through the picture call with path. The reply text is dropped and only the native
        /// code is returned; ModifyCard follows the same pattern.
        /// </summary>
        public static int AddCard(CardParameters cardParams, string path)
        {
            int result = 0;
            SendCardsDataWithPhoto(AddCardCommand(cardParams), ref result, path);
            return result;
        }

        public static int ModifyCard(CardParameters cardParams, string path)
        {
            int result = 0;
            SendCardsDataWithPhoto(ModifyCardCommand(cardParams), ref result, path);
            return result;
        }
        /// <summary>
        /// With login "op" and pass "pw", this yields
        /// "\x02Command=Login\x1COPERATORLOGINNAME=op\x1COPERATORPASSWORD=pw\x1C\x03".
        /// </summary>
        private static string GetLoginCommand(string login, string pass)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "Login"),
                new SmartLinkCommandParam("OPERATORLOGINNAME", login),
                new SmartLinkCommandParam("OPERATORPASSWORD", pass)
            });
        }

        string GetLogoutCommand()
        {
            return BuildCommand(new List<SmartLinkCommandParam> { new SmartLinkCommandParam("Command", "Logout") });
        }

        /// <summary>
        /// The status and control builders send their keys exactly as written here, mixing
        /// "Command" and "COMMAND" as well as "DoorID" and "DoorId".
        /// </summary>
        private static string GetAlarmStatusCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "AlarmSystemStatus"),
                new SmartLinkCommandParam("AlarmSystemID", id.ToString()),
            });
        }

        private static string GetDoorStatusCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "DoorStatus"),
                new SmartLinkCommandParam("DoorID", id.ToString()),
            });
        }

        private static string GetRelayStatusCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "RelayStatus"),
                new SmartLinkCommandParam("RelayID", id.ToString())
            });
        }

        private static string GetInputStatusCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "InputStatus"),
                new SmartLinkCommandParam("InputID", id.ToString())
            });
        }

        private static string GetControlerStatusCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "ControllerStatus"),
                new SmartLinkCommandParam("ControllerID", id.ToString())
            });
        }

        private static string GetConnectionStateCommand()
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "ConnectionState")
            });
        }

        private static string GetDisarmAlarmSystemCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("COMMAND", "DISARMALARMSYSTEM"),
                new SmartLinkCommandParam("ALARMSYSTEMID", id.ToString()),
            });
        }

        private static string GetTurnOnRelayCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("COMMAND", "ActivateRelay"),
                new SmartLinkCommandParam("RelayId", id.ToString())
            });
        }

        /// <summary>
        /// Produces three pieces in this order: COMMAND, RelayId and RelayDelay.
        /// </summary>
        private static string GetTurnOnRelayTempCommand(int id, int delay)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("COMMAND", "ActivateTempoRelay"),
                new SmartLinkCommandParam("RelayId", id.ToString()),
                new SmartLinkCommandParam("RelayDelay", delay.ToString())
            });
        }

        private static string GetTurnOffRelayCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("COMMAND", "DeactivateRelay"),
                new SmartLinkCommandParam("RelayId", id.ToString())
            });
        }

        private static string GetArmAlarmSystemCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("COMMAND", "ARMALARMSYSTEM"),
                new SmartLinkCommandParam("ALARMSYSTEMID", id.ToString()),
            });
        }

        private static string GetDoorUnlockCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "UnlockDoor"),
                new SmartLinkCommandParam("DoorID",id.ToString())
            });
        }

        private static string GetDoorUnlockTempCommand(int id, int delay)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "UnlockTempoDoor"),
                new SmartLinkCommandParam("DoorID", id.ToString()),
                new SmartLinkCommandParam("DoorDelay", delay.ToString())
            });
        }

        private static string GetDoorLockCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "LockDoor"),
                new SmartLinkCommandParam("DoorID",id.ToString())
            });
        }

        private static string GetDisableDoorCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "DisableDoor"),
                new SmartLinkCommandParam("DoorId", id.ToString())
            });
        }

        private static string GetEnableDoorCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "EnableDoor"),
                new SmartLinkCommandParam("DoorId", id.ToString())
            });
        }

        private static string ReturnToScheduleCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "ReturnScheduleDoor"),
                new SmartLinkCommandParam("DoorId", id.ToString())
            });
        }

        private static string GetShuntInputCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "ShuntInput"),
                new SmartLinkCommandParam("InputId", id.ToString())
            });
        }

        private static string GetUnshuntInputCommand(int id)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "UnshuntInput"),
                new SmartLinkCommandParam("InputId", id.ToString())
            });
        }

        /// <summary>
        /// Uses the same Command value as GetCardInfoPictureCommand but sends the int under CardId
        /// instead of a string under CardNumber.
        /// </summary>
        private static string GetPersonPictureCommand(int cardNb)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "GetCardInfoPicture"),
                new SmartLinkCommandParam("CardId", cardNb.ToString())
            });
        }

        private static string GetCardInfoPictureCommand(string cardNb)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "GetCardInfoPicture"),
                new SmartLinkCommandParam("CardNumber", cardNb)
            });
        }

        private static string GetCardInfoCommand(string cardNb)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "GetCardInfo"),
                new SmartLinkCommandParam("CardNumber", cardNb)
            });
        }

        private static string GetCardPictureCommand(string cardNb)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "GetCardPicture"),
                new SmartLinkCommandParam("CardNumber", cardNb)
            });
        }

        /// <summary>
        /// Builds the full add frame in a fixed order: command, number, name, ten CardInfo fields,
        /// dates, flags, NIP, an always-empty Comment, access group and type.
        /// </summary>
        private static string AddCardCommand(CardParameters cardParams)
        {
            List<SmartLinkCommandParam> cmdParamsList = new List<SmartLinkCommandParam>();
            cmdParamsList.Add(new SmartLinkCommandParam("Command", "AddCard"));
            cmdParamsList.Add(new SmartLinkCommandParam("CardNumber", cardParams.CardNumber));
            cmdParamsList.Add(new SmartLinkCommandParam("UserName", cardParams.UserName));

            // Sends CardInfo1 through CardInfo10 from CardInformation[0] through [9].
            // CardInformation must therefore hold at least 10 entries, or the indexing fails
            // before anything is sent.
            for (int i = 0; i < 10; i++)
            {
                cmdParamsList.Add(
                    new SmartLinkCommandParam("CardInfo" + (i+1).ToString(), cardParams.CardInformation[i]));
            }
            cmdParamsList.Add(new SmartLinkCommandParam("StartDate", cardParams.StartDate));
            cmdParamsList.Add(new SmartLinkCommandParam("UsingEndDate", cardParams.UsingEndDate));
            cmdParamsList.Add(new SmartLinkCommandParam("EndDate", cardParams.EndDate));
            cmdParamsList.Add(new SmartLinkCommandParam("DeleteOnExpired", cardParams.DeleteOnExpired));
            cmdParamsList.Add(new SmartLinkCommandParam("CardState", cardParams.CardState));
            cmdParamsList.Add(new SmartLinkCommandParam("Trace", cardParams.Trace));
            cmdParamsList.Add(new SmartLinkCommandParam("WaitForKeypad", cardParams.WaitForKeypad));
            cmdParamsList.Add(new SmartLinkCommandParam("ExtendedDelay", cardParams.ExtendedDelay));
            // The keypad code goes out under the key NIP.
            cmdParamsList.Add(new SmartLinkCommandParam("NIP", cardParams.KeypadCode));
            cmdParamsList.Add(new SmartLinkCommandParam("Comment", ""));
            // AddCard always includes CardAccessGroup, even when its value is "0", which
            // ModifyCardCommand treats differently.
            cmdParamsList.Add(new SmartLinkCommandParam("CardAccessGroup", cardParams.CardAccessGroup));
            cmdParamsList.Add(new SmartLinkCommandParam("CardType", cardParams.CardType));

            return BuildCommand(cmdParamsList);
        }

        /// <summary>
        /// Same fields and order as AddCardCommand, with two differences: the access group is
        /// conditional and written under an upper-cased key, and additional card numbers are
        /// appended at the end.
        /// </summary>
        private static string ModifyCardCommand(CardParameters cardParams)
        {
            List<SmartLinkCommandParam> cmdParamsList = new List<SmartLinkCommandParam>();
            cmdParamsList.Add(new SmartLinkCommandParam("Command", "ModifyCard"));
            cmdParamsList.Add(new SmartLinkCommandParam("CardNumber", cardParams.CardNumber));
            cmdParamsList.Add(new SmartLinkCommandParam("UserName", cardParams.UserName));

            for (int i = 0; i < 10; i++)
            {
                cmdParamsList.Add(
                    new SmartLinkCommandParam("CardInfo" + (i + 1).ToString(), cardParams.CardInformation[i]));
            }
            cmdParamsList.Add(new SmartLinkCommandParam("StartDate", cardParams.StartDate));
            cmdParamsList.Add(new SmartLinkCommandParam("UsingEndDate", cardParams.UsingEndDate));
            cmdParamsList.Add(new SmartLinkCommandParam("EndDate", cardParams.EndDate));
            cmdParamsList.Add(new SmartLinkCommandParam("DeleteOnExpired", cardParams.DeleteOnExpired));
            cmdParamsList.Add(new SmartLinkCommandParam("CardState", cardParams.CardState));
            cmdParamsList.Add(new SmartLinkCommandParam("Trace", cardParams.Trace));
            cmdParamsList.Add(new SmartLinkCommandParam("WaitForKeypad", cardParams.WaitForKeypad));
            cmdParamsList.Add(new SmartLinkCommandParam("ExtendedDelay", cardParams.ExtendedDelay));
            cmdParamsList.Add(new SmartLinkCommandParam("NIP", cardParams.KeypadCode));
            cmdParamsList.Add(new SmartLinkCommandParam("Comment", ""));
            // A CardAccessGroup of "0" leaves the key out of the modify frame entirely. Any other
            // value, including null, is sent as "CARDACCESSGROUP=...".
            if (cardParams.CardAccessGroup != "0")
            {
                cmdParamsList.Add(new SmartLinkCommandParam("CardAccessGroup".ToUpper(), cardParams.CardAccessGroup));
            }
            cmdParamsList.Add(new SmartLinkCommandParam("CardType", cardParams.CardType));

            // Additional cards are appended after CardType, so they sit at the end of the frame
            // just before the \x03 terminator.
            SetParametersForAdditionalCards(cardParams, cmdParamsList);

            return BuildCommand(cmdParamsList);
        }

        /// <summary>
        /// Adds up to four extra cards, numbered 2 to 5. When CardNumber2 is not null, it and the
        /// parallel arrays UsingEndDate2, EndDate2, Trace2 and CardState2 must each have at least 4
        /// entries. Example: CardNumber2[1] = "555" adds CardNumber3=555, then UsingEndDate3,
        /// EndDate3, Trace3 and CardState3, all taken from index 1.
        /// </summary>
        private static void SetParametersForAdditionalCards(CardParameters cardParams, List<SmartLinkCommandParam> l)
        {
            if (cardParams.CardNumber2 != null)
            { 
                for (int i = 0; i < 4; i++)
                {
                    // Only exactly "" is skipped. A null entry passes this test and produces keys
                    // with empty values, because string.Format writes null as an empty string.
                    if (cardParams.CardNumber2[i] != "")
                    {
                        string it = (i + 2).ToString();
                        l.Add(new SmartLinkCommandParam("CardNumber" + it, cardParams.CardNumber2[i]));
                        l.Add(new SmartLinkCommandParam("UsingEndDate" + it, cardParams.UsingEndDate2[i]));
                        l.Add(new SmartLinkCommandParam("EndDate" + it, cardParams.EndDate2[i]));
                        l.Add(new SmartLinkCommandParam("Trace" + it, cardParams.Trace2[i]));
                        l.Add(new SmartLinkCommandParam("CardState" + it, cardParams.CardState2[i]));
                    }


                }
            }

        }

        private static string DeleteCardCommand(string cardNumber)
        {
            return BuildCommand(new List<SmartLinkCommandParam>
            {
                new SmartLinkCommandParam("Command", "DeleteCard"),
                new SmartLinkCommandParam("CardNumber", cardNumber)
            });
        }

        /// <summary>
        /// The value 256 is both the reply buffer capacity and the initial receive length. The
        /// native code goes to result, and the reply text is returned.
        /// </summary>
        private static string SendData(string command, ref int result)
        {
            const int LENGTH = 256;
            int res = LENGTH;

            StringBuilder s = new StringBuilder(LENGTH);

            result = SendData(command.Length, command, ref res, s);
            return s.ToString();
        }

        /// <summary>
        /// Differs from SendCardsDataWithPhoto in three ways: it upper-cases the command, starts
        /// the receive length at -1 instead of the buffer size, and uses a 256-character buffer.
        /// </summary>
        private static string SendDataPicture(string command, ref int result, string path)
        {
            int length = -1;
            StringBuilder s = new StringBuilder(256);
            result = SendDataPicture(command.Length, command.ToUpper(), ref length, s, path);
            return s.ToString();
        }

        /// <summary>
        /// Sends the command with its case unchanged and a 2048-character buffer, with 2048 as the
        /// receive length, plus the file path. The native code goes to result.
        /// </summary>
        private static string SendCardsDataWithPhoto(string command, ref int result, string path)
        {
            const int LENGTH = 2048;
            int length = LENGTH;
            StringBuilder s = new StringBuilder(LENGTH);
            result = SendDataPicture(command.Length, command, ref length, s, path);
            return s.ToString();

        }

        /// <summary>
        /// Takes the 2048-character path of SendCardsDataWithPhoto but uses the plain SendData
        /// import, with no file path.
        /// </summary>
        private static string SendCardsData(string command, ref int result)
        {
            const int LENGTH = 2048;
            int length = LENGTH;

            StringBuilder s = new StringBuilder(LENGTH);

            result = SendData(command.Length, command, ref length, s);
            return s.ToString();
        }
    }

    /// <summary>
    /// Holds one finished "name=value\x1C" piece ready for BuildCommand; the name and value are not
    /// kept separately.
    /// </summary>
    public struct SmartLinkCommandParam
    {
        public string Result;
        public SmartLinkCommandParam(string name, string value)
        {
            // Strips \x1C, \x02 and \x03 from the value so it cannot end its own piece or open or
            // close a frame. The name is not filtered, and a null value stays null.
            string safeValue = value == null ? null : value.Replace("\x1C", "").Replace("\x02", "").Replace("\x03", "");
            // Example: ("DoorID", "12") gives "DoorID=12\x1C", while a null value gives
            // "DoorID=\x1C".
            Result = string.Format("{0}={1}\x1C", name, safeValue);
        }
    }
}
