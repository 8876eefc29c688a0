/*
 * Builds the byte frames sent to an access controller and parses the event and alarm records it
 * sends back. Most builders assemble a payload that starts with the two-byte password, low byte
 * first. They pass it with the controller address and a command code to
 * StaticToolsProtocol.MakePacket; read requests pass true as its last argument and settings or
 * actions pass false. The discovery, search and IP-change frames are built byte by byte instead.
 * The decoders walk fixed-size records after a three-byte header and advance a caller-owned event
 * id through a ref parameter, so numbering carries on across consecutive packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calsavex.NIS.Common.Essential.Integrations.KaDe;
using Calsavex.NIS.Common.Devices;
using ZENRIREN.Entities;
using ZENRIREN.Entities.Enums;

namespace Calsavex.NIS.Common
{
	public class KaDeProtocol
	{
		#region Encoding
		/// <summary>
		/// The password is split into two bytes, low then high, so the default 0xFFFF becomes FF FF
		/// and any bits above 16 are dropped; the same split is used wherever a pass argument is
		/// sent.
		/// </summary>
		public static byte[] GetEventQuestion(int contAddr, int pass = 0xFFFF)
		{
			var pwd = new byte[] { (byte)pass, (byte)(pass >> 8) };
			return StaticToolsProtocol.MakePacket(contAddr, 211, pwd, true);
		}

		public static byte[] GetControlerVersion(int contAddr = 0)
		{
			return StaticToolsProtocol.MakePacket(contAddr, 209, new byte[0], true);
		}

		public static byte[] GetAlarmQuestion(int contAddr, int pass = 0xFFFF)
		{
			var pwd = new byte[] { (byte)pass, (byte)(pass >> 8) };
			return StaticToolsProtocol.MakePacket(contAddr, 212, pwd, true);
		}

		public static byte[] GetEnterMonitoringMode(int contAddr)
		{
			return StaticToolsProtocol.MakePacket(contAddr, 215, new byte[0], true);
		}

		public static byte[] GetInformToSendState(int contAddr)
		{
			return StaticToolsProtocol.MakePacket(contAddr, 216, new byte[0], true);
		}

		public static byte[] GetExitMonitoringMode(int contAddr)
		{
			return StaticToolsProtocol.MakePacket(contAddr, 217, new byte[0], true);
		}

		public static byte[] GetStates(int contAddr)
		{
			return StaticToolsProtocol.MakePacket(contAddr, 226, new byte[0], true);
		}

		public static byte[] GetControllerAddress(int contAddr)
		{
			return StaticToolsProtocol.MakePacket(contAddr, 208, new byte[0], true);
		}

		// For Discovery
		public static byte[] GetSearchConverterPacket()
		{
			byte[] message = Encoding.ASCII.GetBytes("CHIYU TECH INC.");
			byte[] address = new byte[4];
			byte[] target = new byte[message.Length + address.Length];
			Buffer.BlockCopy(message, 0, target, 0, message.Length);
			Buffer.BlockCopy(address, 0, target, message.Length, address.Length);
			return target;
		}
		#endregion

		#region Decoding
		/// <summary>
		/// Reads at most ten 10-byte event records starting after the first three bytes, stopping
		/// at the first one KaDeEventBase.IsThisPacketEmpty reports as empty. Each event takes the
		/// current evId, which is then incremented, so the caller gets back the next free id: 42
		/// going in with three events comes back as 45.
		/// </summary>
		internal static List<KaDeEventBase> GetEventsFromPacket(byte[] answer, ref int evId)
		{
			var result = new List<KaDeEventBase>();

			int currentEventCount = 0;//Il y a 10 Events maximum par packet. 
			int index = 3;// pour skip le code retour seulement.
			// Pour chaque event de structure de 10 index nous jouont au Parser;
			while (!KaDeEventBase.IsThisPacketEmpty(answer, index) && currentEventCount < 10)
			{
				result.Add(new KaDeEvent(answer, index, evId));
				index += 10;
				currentEventCount++;
				evId++;
			}

			return result;
		}

		/// <summary>
		/// Same walk as GetEventsFromPacket but with 8-byte alarm records, so a full packet of ten
		/// alarms spans bytes 3 to 82.
		/// </summary>
		internal static List<KaDeAlarmBase> GetAlarmsFromPacket(byte[] answer, ref int evId)
		{
			var result = new List<KaDeAlarmBase>();

			int currentEventCount = 0;//Il y a 10 Events maximum par packet. 
			int index = 3;// pour skip le code retour seulement.
			while (!KaDeAlarmBase.IsThisPacketEmpty(answer, index) && currentEventCount < 10)
			{
				result.Add(new KaDeAlarm(answer, index, evId));
				index += 8;
				currentEventCount++;
				evId++;
			}
			return result;
		}
		#endregion

		#region Write
		/// <summary>
		/// Each door is one bit of the mask: doors 1 to 4 map to 0x80, 0x20, 0x08 and 0x02; any
		/// other number leaves the mask 0.
		/// </summary>
		internal static byte[] GetOpenDoor(int contAddr, int doorNb, int pass = 0xFFFF)
		{
			byte doorCode = 0;
			switch (doorNb)
			{
				case 1:
					doorCode = 0x80;
					break;
				case 2:
					doorCode = 0x20;
					break;
				case 3:
					doorCode = 0x08;
					break;
				case 4:
					doorCode = 0x02;
					break;
			}

			var datas = new byte[3] { (byte)pass, (byte)(pass >> 8), doorCode };
			return StaticToolsProtocol.MakePacket(contAddr, 0xBF, datas, false);
		}

		/// <summary>
		/// Sends a 0x01 flag then the door bit twice under command 0xC0, the same command
		/// GetForceCloseDoor uses with flag 0x00.
		/// </summary>
		internal static byte[] GetForceOpenDoor(int contAddr, int doorNb, int pass = 0xFFFF)
		{
			byte doorCode = 0;
			switch (doorNb)
			{
				case 1:
					doorCode = 0x80;
					break;
				case 2:
					doorCode = 0x20;
					break;
				case 3:
					doorCode = 0x08;
					break;
				case 4:
					doorCode = 0x02;
					break;
			}

			var datas = new byte[5] { (byte)pass, (byte)(pass >> 8), 0x01, doorCode, doorCode };
			return StaticToolsProtocol.MakePacket(contAddr, 0xC0, datas, false);
		}
		/// <summary>
		/// These masks are the bitwise complements of the open masks (0x7F is ~0x80), so door 1
		/// clears only the top bit; a door outside 1 to 4 still sends 0.
		/// </summary>
		internal static byte[] GetForceCloseDoor(int contAddr, int doorNb, int pass = 0xFFFF)
		{
			byte doorCode = 0;
			switch (doorNb)
			{
				case 1:
					doorCode = 0x7F;
					break;
				case 2:
					doorCode = 0xDF;
					break;
				case 3:
					doorCode = 0xF7;
					break;
				case 4:
					doorCode = 0xFD;
					break;
			}

			var datas = new byte[5] { (byte)pass, (byte)(pass >> 8), 0x00, doorCode, doorCode };
			return StaticToolsProtocol.MakePacket(contAddr, 0xC0, datas, false);
		}

		/// <summary>
		/// Sends both the complement mask and the set mask for the same door under command 0xC2,
		/// e.g. door 2 gives DF then 20.
		/// </summary>
		internal static byte[] GetForceRecoverDoor(int contAddr, int doorNb, int pass = 0xFFFF)
		{
			byte doorCode = 0;
			switch (doorNb)
			{
				case 1:
					doorCode = 0x80;
					break;
				case 2:
					doorCode = 0x20;
					break;
				case 3:
					doorCode = 0x08;
					break;
				case 4:
					doorCode = 0x02;
					break;
			}

			byte unDoorCode = 0;
			switch (doorNb)
			{
				case 1:
					unDoorCode = 0x7F;
					break;
				case 2:
					unDoorCode = 0xDF;
					break;
				case 3:
					unDoorCode = 0xF7;
					break;
				case 4:
					unDoorCode = 0xFD;
					break;
			}

			var datas = new byte[4] { (byte)pass, (byte)(pass >> 8), unDoorCode, doorCode };
			return StaticToolsProtocol.MakePacket(contAddr, 0xC2, datas, false);
		}

		/// <summary>
		/// Date fields are packed as BCD by parsing their decimal text as hexadecimal: 45 seconds
		/// becomes "45", parsed to 0x45, and year 2024 becomes 24 and then 0x24. Only years 2000 to
		/// 2099 fit one byte this way. Day of week is the plain DayOfWeek value, with Sunday as 0.
		/// </summary>
		internal static byte[] GetAdjustTime(int contAddr, DateTime t, int pass = 0xFFFF)
		{
			var datas = new byte[] {
				(byte) pass,
				(byte) (pass >> 8),
				byte.Parse(t.Second.ToString(), System.Globalization.NumberStyles.HexNumber), //s
				byte.Parse(t.Minute.ToString(), System.Globalization.NumberStyles.HexNumber), //m
				byte.Parse(t.Hour.ToString(), System.Globalization.NumberStyles.HexNumber), //h
				byte.Parse(t.Day.ToString(), System.Globalization.NumberStyles.HexNumber), //d
				byte.Parse(t.Month.ToString(), System.Globalization.NumberStyles.HexNumber), //m
				(byte) t.DayOfWeek, //w
				byte.Parse((t.Year-2000).ToString(), System.Globalization.NumberStyles.HexNumber)
			}; //y
			return StaticToolsProtocol.MakePacket(contAddr, 0xBE, datas, false);
		}

		/// <summary>
		/// Builds a 22-byte payload. It holds the password and a 0x03 flag, then the employee code
		/// as three bytes low first. The card number follows as five bytes high first (bits 39 down
		/// to 0), then the group and the two card flags. Next come the four BCD bytes of dateTime
		/// in reverse of ToBcd's order and a constant 0x32. Last are three of the four BCD pin
		/// bytes, also reversed.
		/// </summary>
		internal static byte[] AddModifyCard(int contAddr, int employeeCode, long cardNumber, byte accessGroupId, byte firstCard, byte dismissSecurityTempCard, int dateTime, int pinCode, int pass = 0xFFFF)
		{
			var pin = StaticToolsProtocol.ToBcd(pinCode, 4);
			var dt = StaticToolsProtocol.ToBcd(dateTime, 4);

			var datas = new byte[] {
				(byte)pass, (byte)(pass >> 8), 0x03,//Password et Flag
				(byte)employeeCode, (byte)(employeeCode >> 8), (byte)(employeeCode >> 16), //Id Employee 
				(byte)(cardNumber >> 32), (byte)(cardNumber >> 24), (byte)(cardNumber >> 16), (byte)(cardNumber >> 8), (byte)cardNumber,//Numero de carte
				accessGroupId,//Access groupid
				firstCard, dismissSecurityTempCard,
				dt[3],dt[2],dt[1],dt[0],//Valid DateTime (BCD)
				0x32,//Long PinCode
				pin[2],pin[1],pin[0]//PinCode
			};

			return StaticToolsProtocol.MakePacket(contAddr, 0xBC, datas, false);
		}

		/// <summary>
		/// Uses the same 22-byte layout and command 0xBC as AddModifyCard, with all sixteen bytes
		/// after the employee code set to 0xFF.
		/// </summary>
		internal static byte[] DeleteCard(int contAddr, int employeeCode, int pass = 0xFFFF)
		{
			var datas = new byte[]{
				(byte)pass,(byte)(pass>>8),0x03,//Password et Flag
				 (byte)employeeCode, (byte)(employeeCode>>8), (byte) (employeeCode>>16), //Id Employee
				 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF
			};

			return StaticToolsProtocol.MakePacket(contAddr, 0xBC, datas, false);
		}

		/// <summary>
		/// Builds an eight-slot table: slots 0 to 3 take the week schedule index of readers 1 to 4,
		/// slots 4 to 7 their holiday schedule index, and -1 marks readers not in the group. A
		/// reader number outside 1 to 4 throws IndexOutOfRangeException. Each listed reader also
		/// sets bit Nb-1 of flag, which is sent in the high nibble: readers 1 and 3 give flag 5 and
		/// byte 0x50.
		/// </summary>
		internal static byte[] GetSetGroup(int contAddr, ValbeBexGroupDataToken groupEntry, int pass = 0xFFFF)
		{
			var ws = new short[] { -1, -1, -1, -1, -1, -1, -1, -1 };
			byte flag = 0;
			foreach (var infos in groupEntry.Readers)
			{
				ws[infos.Reader.Nb - 1] = infos.WeekSchedule.ScheduleIndex;
				ws[4 + infos.Reader.Nb - 1] = infos.HolidaySchedule.ScheduleIndex;
				flag += (byte)(1 << infos.Reader.Nb - 1);
			}

			// Each short becomes two bytes in BitConverter's machine order, so the table adds 16
			// bytes and an empty slot is FF FF.
			var wsData = ws.SelectMany(BitConverter.GetBytes).ToArray();

			var datas = new[]{
				(byte) pass, (byte) (pass >> 8),
				(byte) groupEntry.GroupIndex, (byte) (groupEntry.GroupIndex >> 8), (byte) (flag << 4)
			}.Concat(wsData).ToArray();
			return StaticToolsProtocol.MakePacket(contAddr, 0xBA, datas, false);
		}

		#endregion

		#region Binding Write Outputs

		/// <summary>
		/// memBlock is sent as one byte, its enum value truncated to 8 bits.
		/// </summary>
		internal static byte[] FormatMemory(int contAddr, MEMORY_FORMAT memBlock, int pass = 0xFFFF)
		{
			var arrays = new[] { (byte)pass, (byte)(pass >> 8), (byte)memBlock };
			return StaticToolsProtocol.MakePacket(contAddr, 0xC6, arrays, false);
		}

		internal static byte[] InitController(int contAddr, int pass = 0xFFFF)
		{
			var arrays = new[] { (byte)pass, (byte)(pass >> 8) };
			return StaticToolsProtocol.MakePacket(contAddr, 0xB0, arrays, false);
		}

		/// <summary>
		/// The flag byte is 0x1B for a bidirectional controller and 0x2A otherwise.
		/// </summary>
		internal static byte[] SetControllerType(int contAddr, bool bidirection, int pass = 0xFFFF)
		{
			byte bidirFlag = 0x2A;
			bidirFlag = (byte)(bidirection ? 0x1B : 0x2A);
			var arrays = new[] { (byte)pass, (byte)(pass >> 8), bidirFlag };
			return StaticToolsProtocol.MakePacket(contAddr, 0xC7, arrays, false);
		}

		/// <summary>
		/// A non-zero parity position p is counted from the other end as TotalBits - p + 1: with 26
		/// total bits, position 1 becomes 26 and 26 becomes 1. Zero is kept as is, and a final 0
		/// byte ends the payload.
		/// </summary>
		internal static byte[] GetSetCustomReaderProtocol(int contAddr, Calsavex.NIS.Common.CardFormats.ValbeBexCardFormat format, int pass = 0xFFFF)
		{
			int parity1 = format.ParityBit1;
			int parity2 = format.ParityBit2;
			int parity3 = format.ParityBit3;
			if (parity1 != 0)
				parity1 = format.TotalBits - parity1 + 1;
			if (parity2 != 0)
				parity2 = format.TotalBits - parity2 + 1;
			if (parity3 != 0)
				parity3 = format.TotalBits - parity3 + 1;

			var arrays = new[] { (byte)pass, (byte)(pass >> 8), (byte)format.TotalBits, (byte)parity1, (byte)parity2, (byte)parity3, (byte)format.ValidBits, (byte)0 };

			return StaticToolsProtocol.MakePacket(contAddr, 0xC8, arrays, false);
		}

		internal static byte[] GetSetReaderProtocol(int contAddr, READER_PROTOCOL proto, int pass = 0xFFFF)
		{
			var data = new[] { (byte)pass, (byte)(pass >> 8), (byte)proto };
			return StaticToolsProtocol.MakePacket(contAddr, 0xC9, data, false);
		}

		/// <summary>
		/// Passwords of five characters or fewer are sent as FF FF FF; longer ones are packed by
		/// StaticToolsProtocol.StringToBCD into three bytes.
		/// </summary>
		internal static byte[] GetSetArmPassword(int contAddr, string armPassword, int pass = 0xFFFF)
		{
			var packed = new byte[3];
			if (armPassword.Length <= 5)
				MemSet(packed, 0xFF);
			else
				packed = StaticToolsProtocol.StringToBCD(3, armPassword);

			var data = new[] { (byte)pass, (byte)(pass >> 8), packed[0], packed[1], packed[2] };
			return StaticToolsProtocol.MakePacket(contAddr, 0xEB, data, false);
		}

		/// <summary>
		/// The payload is 0x02, eight zero bytes and a final 1 or 0 for whether the program card
		/// function is Yes, sent under command 0x1.
		/// </summary>
		internal static byte[] GetSetEnableProgramCardFunc(int contAddr, IValbeBexSettableController cont, int pass = 0xFFFF)
		{
			var data = new byte[] { 0x02, 0, 0, 0, 0, 0, 0, 0, 0, (byte)(cont.ValbeBexProgramCardFunction == YES_NO.Yes ? 1 : 0) };

			return StaticToolsProtocol.MakePacket(contAddr, 0x1, data, false);
		}

		/// <summary>
		/// The door maps to schedule index nDoor + 0xFFF8, so door 1 gives 0xFFF9, and the frame
		/// goes to controller 0, the default of GetSetWeekSchedule.
		/// </summary>
		internal static byte[] GetSetNormalOpenDoorWeekSchedule(int nDoor, Calsavex.NIS.Common.WeekSchedules.IValbeBexWeekScheduleToken schedule)
		{
			return GetSetWeekSchedule(nDoor + 0xFFF8, schedule);
		}

		/// <summary>
		/// Uses the same door index as the week version but sends an all-0xFF holiday table.
		/// </summary>
		internal static byte[] GetSetNormalOpenDoorHolidaySchedule(int nDoor)
		{
			return GetSetHolidaySchedule(nDoor + 0xFFF8);
		}

		/// <summary>
		/// The relay is sent as a single bit: relay 0 gives 0x01 and relay 3 gives 0x08.
		/// </summary>
		internal static byte[] GetSetDoorLockRelay(int contAddr, int nDoor, int nRelay, int pass = 0xFFFF)
		{
			var data = new[] { (byte)pass, (byte)(pass >> 8), (byte)nDoor, (byte)(1 << nRelay) };
			return StaticToolsProtocol.MakePacket(contAddr, 0xCA, data, false);
		}

		// nDelay = Delay apres unlock
		internal static byte[] GetSetDoorLockDelay(int contAddr, int nDoor, int nDelay, int pass = 0xFFFF)
		{
			var data = new[] { (byte)pass, (byte)(pass >> 8), (byte)nDoor, (byte)nDelay };
			return StaticToolsProtocol.MakePacket(contAddr, 0xB2, data, false);
		}

		/// <summary>
		/// no maps to flag 1 and otherwise 0; the delay follows as one byte.
		/// </summary>
		internal static byte[] GetSetDoorStateInput(int contAddr, int nDoor, int nDelay, bool no, int pass = 0xFFFF)
		{
			byte flag;
			if (no)
				flag = 1;
			else
				flag = 0;

			var data = new[] { (byte)pass, (byte)(pass >> 8), (byte)nDoor, flag, (byte)nDelay };
			return StaticToolsProtocol.MakePacket(contAddr, 0xB3, data, false);
		}


		/// <summary>
		/// no sets 0x10 and hasSchedule adds 0x01, so both together give 0x11.
		/// </summary>
		internal static byte[] GetSetDoorSwitch(int contAddr, int nDoor, bool no, bool hasSchedule, int pass = 0xFFFF)
		{
			byte flag = 0x00;
			if (no)
				flag = (byte)0x10;
			else
				flag = 0x0;

			if (hasSchedule)
				flag |= 0x01;

			var data = new[] { (byte)pass, (byte)(pass >> 8), (byte)nDoor, flag };
			return StaticToolsProtocol.MakePacket(contAddr, 0xB6, data, false);
		}

		/// <summary>
		/// The door number goes in the high nibble and the mode in the low nibble: door 2 with None
		/// gives 0x2C, and a mode not listed leaves the low nibble 0.
		/// </summary>
		internal static byte[] GetSetDoorOpenMode(int contAddr, int nDoor, DOOR_OPEN_MODE mode, int pass = 0xFFFF)
		{
			var flag = (byte)(nDoor << 4);
			switch (mode)
			{
				case DOOR_OPEN_MODE.None:
					flag |= 0x0C;
					break;
				case DOOR_OPEN_MODE.OutputOpenLockAndRecoverticks:
					flag |= 0x03;
					break;
				case DOOR_OPEN_MODE.OutputOpenLockUntilOutputOff:
					flag |= 0x0D;
					break;
				case DOOR_OPEN_MODE.OutputOpenLockAndIgnoreRecoverySwitch:
					flag |= 0x07;
					break;
			}
			var data = new[] { (byte)pass, (byte)(pass >> 8), flag };
			return StaticToolsProtocol.MakePacket(contAddr, 0xBD, data, false);
		}

		/// <summary>
		/// Fills a portion of memory with a specific value
		/// </summary>
		/// <param name="array">The array to modify</param>
		/// <param name="value">The value to copy into the array</param>
		/// <exception cref="ArgumentNullException">The array is a null reference</exception>
		public static void MemSet(byte[] array, byte value)
		{
			if (array == null)
				throw new ArgumentNullException("array");

			// The first block of up to 4096 bytes is set one by one, then copied forward with
			// Buffer.BlockCopy in 4096-byte steps. A 10000-byte array gets 4096 bytes set
			// directly, then copies to offsets 4096 and 8192, the last one 1808 bytes. An empty
			// array is left untouched.
			const int blockSize = 4096; // 4096 bytes should be good enough

			int index = 0;
			int length = Math.Min(blockSize, array.Length);

			while (index < length)
				array[index++] = value;

			length = array.Length;
			for (; index < length; index += blockSize)
				Buffer.BlockCopy(array, 0, array, index, Math.Min(blockSize, length - index));
		}
		#endregion

		internal static byte[] GetSetReader(int contAddr, IValbeBexSettableReader reader, int pass = 0xFFFF)
		{
			var packed = new byte[3];

			// Threaten codes of five characters or fewer become 03 03 03; longer ones are
			// BCD-packed into three bytes.
			if (reader.ThreatenCode.Length <= 5)//INIT
				MemSet(packed, 0x03);
			else
				packed = StaticToolsProtocol.StringToBCD(3, reader.ThreatenCode);

			// MultiCardAut is sent plus one when it is non-zero, so values 0, 1 and 2 become 0, 2
			// and 3.
			var remote1 = (byte)((int)reader.MultiCardAut + ((int)reader.MultiCardAut > 0 ? 1 : 0));

			//00 Aucune verification de premiere carte
			//c0 Verif de presence de premiere carte, pas de timeout 
			//30 Verif de premiere carte valide avec timeout 
			byte remote2 = 0;

			// FirstCardAut 0 gives 0x00, FirstWithoutTimeout 0xC0 and any other value 0x30. Remote
			// mode then ORs in 0x0C, so FirstWithoutTimeout with remote gives 0xCC.
			if (reader.FirstCardAut == 0)
				remote2 = 0x00;
			else if (reader.FirstCardAut == FIRST_CARD_AUTHENTICATION.FirstWithoutTimeout)
				remote2 = 0xC0;
			else
				remote2 = 0x30;

			// 1100 code de REMOTE_MODE_ON
			remote2 |= (reader.RemoteAut ? (byte)0x0C : (byte)0x00);


			var data = new[]{
				(byte)pass,(byte)(pass>>8),
				(byte) reader.Nb,
				(byte)reader.AutModeControlTime, //Déverrouillage en heure normale
                (byte)reader.AutModeUnControltime, //Déverrouillage en heure de sécurité
				packed[0], packed[1], packed[2],//Threatn Code  
				remote1, remote2
			};
			return StaticToolsProtocol.MakePacket(contAddr, 0xB1, data, false);
		}

		/// <summary>
		/// NC inputs send 1 and anything else 0 under command 0xB7; GetSetExtensionInputNONC builds
		/// the identical payload under 0xE5.
		/// </summary>
		internal static byte[] GetDetectorSettings_MODE_NONC(IValbeBexSettableInput input, int contAddr = 0, int pass = 0xFFFF)
		{
			byte iNC;
			if (input.NO_NC == NO_NC.NC)
				iNC = 0x01;
			else
				iNC = 0x00;
			var data = new[] { (byte)pass, (byte)(pass >> 8), (byte)input.Nb, iNC };
			return StaticToolsProtocol.MakePacket(contAddr, 0xB7, data, false);
		}

		internal static byte[] GetSetExtensionInputNONC(IValbeBexSettableInput input, int contAddr = 0, int pass = 0xFFFF)
		{
			byte iNC;
			if (input.NO_NC == NO_NC.NC)
				iNC = 0x01;
			else
				iNC = 0x00;
			var data = new[] { (byte)pass, (byte)(pass >> 8), (byte)input.Nb, iNC };
			return StaticToolsProtocol.MakePacket(contAddr, 0xE5, data, false);
		}

		/// <summary>
		/// Input 1 maps to index 0xFFE0 and later inputs count up from there; the frame goes to
		/// controller 0.
		/// </summary>
		internal static byte[] GetSetWeekArmScheduleInput(int nInput, Calsavex.NIS.Common.WeekSchedules.IValbeBexWeekScheduleToken schedule)
		{
			return GetSetWeekSchedule(nInput - 1 + 0xFFE0, schedule);
		}

		/// <summary>
		/// Bytes b0, b1, b2 and b5 are always zero here, so only the output number, the associate
		/// flag and the delay vary. The payload places b5 before b3. The command is 0xC4 for
		/// extension outputs and 0xC5 otherwise.
		/// </summary>
		internal static byte[] GetAssociateInOut(IValbeBexSettableOutput output, bool isExtension, int contAddr = 0, int pass = 0xFFFF)
		{
			//Byte[0] :0-3 bit:表示报警输入 8-15
			byte b0 = 0x00;
			{
				byte high = 0;
				byte low = 0;
				b0 = (byte)((high << 4) | low);
			}

			//Byte[0] :	4-7 位：表示异常输入 32-39
			byte b1 = 0x00;
			{
				int higher = 0; //Extension is not mandatory to have arming
				byte lower = 0;
				b1 = (byte)((higher << 4) | lower);
			}

			//Byte[1]: 0-3 位：表示报警输出 36-39  4-7 位：表示常规开门对应输出 48-51
			byte b2 = 0x00;

			byte b3 = 0x00;
			// Any non-zero AssociateMode is sent as 1.
			b3 = (byte)(((int)output.AssociateMode) != 0 ? 0x01 : 0x00);

			//Byte[4] 表示有效时间的延时，以秒为单位，取值范围 0-255
			byte b4 = (byte)output.Delay;

			byte b5 = 0x00;


			var data = new[] {
				(byte) pass, (byte) (pass >> 8), (byte) output.Nb, b0, b1, b2, b5, b3, b4
			};
			return StaticToolsProtocol.MakePacket(contAddr, isExtension ? (byte)0xC4 : (byte)0xC5, data, false);
		}

		/// <summary>
		/// A fixed 8-byte frame built without MakePacket; it begins with 0x53 0x0D and ends with
		/// 0x45 0x0D, the markers GetChangeControllerIPPacket labels.
		/// </summary>
		internal static byte[] GetSearchControllerPacket()
		{
			return new byte[] { 0x53, 0x0D, 0x01, 0x02, 0xDF, 0xDF, 0x45, 0x0D };
		}

		/// <summary>
		/// Lays out 28 bytes: header 0 to 6, MAC 7 to 12, IP 13 to 16, gateway 17 to 20, mask 21 to
		/// 24, checksum 25 and trailer 26 to 27. mac needs at least six bytes and the others four,
		/// or the copy loops throw IndexOutOfRangeException.
		/// </summary>
		public static byte[] GetChangeControllerIPPacket(byte[] ipaddr, byte[] gateway, byte[] mask, byte[] mac, int pass = 0xFFFF)
		{
			byte[] result = new byte[28];
			result[0] = 0x53;//C_STX = 0x53,
			result[1] = 0x0D;//C_CR = 0x0D,
			result[2] = 0x00; //C_Length_Hi = 0x00,
			result[3] = 0x16;//C_Length_Lo = 0x16,
			result[4] = 0xCB; //C_Temp_SetIP_Command = 0xCB;
			result[5] = (byte)pass;
			result[6] = (byte)(pass >> 8);

			//mac
			result[7] = 0x00;

			//ip
			result[13] = 0x00;
			result[17] = 0x00;
			result[21] = 0x00;
			result[25] = 0x00;

			result[26] = 0x45;//C_ETX = 0x45,
			result[27] = 0x0D;//C_CR = 0x0D

			int i = 0;
			int cpt = 7;
			for (int ippart = cpt; ippart <= (cpt + 5); ippart++)
			{
				result[ippart] = mac[i];
				i = i + 1;
			}

			cpt = 7 + 6;
			i = 0;
			for (int ippart = cpt; ippart <= (cpt + 3); ippart++)//4
			{
				result[ippart] = ipaddr[i];
				i = i + 1;
			}

			cpt = 7 + 6 + 4;
			i = 0;
			for (int ippart = cpt; ippart <= (cpt + 3); ippart++) //4
			{
				result[ippart] = gateway[i];
				i = i + 1;
			}

			cpt = 7 + 6 + 4 + 4;
			i = 0;
			for (int ippart = cpt; ippart <= (cpt + 3); ippart++) //4
			{
				result[ippart] = mask[i];
				i = i + 1;
			}

			//CheckSum
			for (int j = 0; j <= (21 - 1); j++)
			{
				// The checksum in byte 25 starts at zero and adds, wrapping at 256, the 21 bytes
				// from the command at index 4 through the last mask byte at 24.
				result[25] += result[4 + j];
			}

			return result;
		}

		public static byte[] GetToggleOutputOn(int outputNb, int contAddr = 0, int pass = 0xFFFF)
		{
			//output nb = 1 => 1
			//output nb = 2 => 2
			//output nb = 3 => 4
			//output nb = 4 => 8
			byte b = 0x01;
			// Output n is sent as bit n-1 after a 0x01 byte; GetToggleOutputOff puts the bit first
			// and 0x00 after it under 0xE8.
			var data = new byte[4] { (byte)pass, (byte)(pass >> 8), 0x01, (byte)(b << (outputNb - 1)) };
			return StaticToolsProtocol.MakePacket(contAddr, 0xE7, data, false);
		}

		public static byte[] GetToggleOutputOff(int outputNb, int contAddr = 0, int pass = 0xFFFF)
		{
			//output nb = 1 => 1
			//output nb = 2 => 2
			//output nb = 3 => 4
			//output nb = 4 => 8
			byte b = 0x01;
			var data = new byte[4] { (byte)pass, (byte)(pass >> 8), (byte)(b << (outputNb - 1)), 0x00 };
			return StaticToolsProtocol.MakePacket(contAddr, 0xE8, data, false);
		}

		public static byte[] GetToogleExtensionOutputOn(int outputNb, int contAddr = 0, int pass = 0xFFFF)
		{
			//output nb = 1 => 1
			//output nb = 2 => 2
			//output nb = 3 => 4
			//output nb = 4 => 8
			byte b = 0x01;

			// Uses the same payloads as the main-output toggles, under commands 0xE9 here and 0xEA
			// for off.
			var data = new byte[4] { (byte)pass, (byte)(pass >> 8), 0x01, (byte)(b << (outputNb - 1)) };
			return StaticToolsProtocol.MakePacket(contAddr, 0xE9, data, false);
		}

		public static byte[] GetToogleExtensionOutputOff(int outputNb, int contAddr = 0, int pass = 0xFFFF)
		{
			//output nb = 1 => 1
			//output nb = 2 => 2
			//output nb = 3 => 4
			//output nb = 4 => 8
			byte b = 0x01;
			var data = new byte[4] { (byte)pass, (byte)(pass >> 8), (byte)(b << (outputNb - 1)), 0x00 };
			return StaticToolsProtocol.MakePacket(contAddr, 0xEA, data, false);
		}

		internal static byte[] GetSetExitButtonWeekSchedule(int nDoor, Calsavex.NIS.Common.WeekSchedules.IValbeBexWeekScheduleToken schedule)
		{
			// Exit button schedules use index nDoor + 0xFFFC, so door 1 gives 0xFFFD.
			return GetSetWeekSchedule(nDoor + 0xFFFC, schedule);
		}

		internal static byte[] GetSetArmingWeekSchedule(Calsavex.NIS.Common.WeekSchedules.IValbeBexWeekScheduleToken schedule)
		{
			// The arming week schedule and its holiday table share the fixed index 0xFFF7.
			return GetSetWeekSchedule(0xFFF7, schedule);
		}

		internal static byte[] GetSetArmingHolidaySchedule()
		{
			return GetSetHolidaySchedule(0xFFF7);
		}

		internal static byte[] GetSetHolidaySchedule(int nHoliday, int contAddr = 0, int pass = 0xFFFF)
		{
			// Sends the index low byte first, followed by 64 bytes of 0xFF rather than schedule
			// entries.
			var data3 = new byte[64];
			for (var c = 0; c < data3.Length; c++)
				data3[c] = 0xFF;

			var data = new[]{
				(byte) pass,(byte)(pass >> 8),
				(byte) (nHoliday), (byte) (nHoliday >> 8)
			}.Concat(
				 data3
			).ToArray();
			return StaticToolsProtocol.MakePacket(contAddr, 0xB9, data, false);
		}

		internal static byte[] GetSetWeekSchedule(int nWeek, Calsavex.NIS.Common.WeekSchedules.IValbeBexWeekScheduleToken schedule, int contAddr = 0, int pass = 0xFFFF)
		{
			// The buffer is 48 * 14 / 8 = 84 bytes; each value from ConvertToArray is BCD-encoded
			// into one byte at the same position and unused bytes stay 0. More than 84 values
			// would throw IndexOutOfRangeException.
			var data2 = new byte[48 * 14 / 8];
			var toBCD = new byte[1];
			var wsArray = schedule.ConvertToArray();

			for (var c = 0; c < wsArray.Length; c++)
			{
				toBCD = StaticToolsProtocol.ToBcd(wsArray[c], 1);
				data2[c] = toBCD[0];
			}

			var data = new[]{
				(byte) pass, (byte)(pass >> 8),
				(byte) (nWeek), (byte) (nWeek >> 8)
			}.Concat(
				 data2
			).ToArray();
			return StaticToolsProtocol.MakePacket(contAddr, 0xB8, data, false);
		}

		internal static byte[] GetSetHolidaySchedule(int nWeek, Calsavex.NIS.Common.HolidaySchedules.IValbeBexHolidayScheduleToken holidayschedule, int contAddr = 0, int pass = 0xFFFF)
		{
			// Works like GetSetWeekSchedule with a 64-byte buffer and command 0xB9, filling from
			// the schedule instead of with 0xFF.
			var data2 = new byte[64];
			var toBCD = new byte[1];
			var wsArray = holidayschedule.ConvertToArray();

			for (var c = 0; c < wsArray.Length; c++)
			{
				toBCD = StaticToolsProtocol.ToBcd(wsArray[c], 1);
				data2[c] = toBCD[0];
			}

			var data = new[]{
				(byte) pass, (byte)(pass >> 8),
				(byte) (nWeek), (byte) (nWeek >> 8)
			}.Concat(
				 data2
			).ToArray();
			return StaticToolsProtocol.MakePacket(contAddr, 0xB9, data, false);
		}
	}
}
