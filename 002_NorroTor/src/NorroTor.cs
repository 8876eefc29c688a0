/*
 * Gives a UDP link to a device its helpers: byte conversions for building and reading frames, a
 * table that maps 32-bit event codes to text, a simple success or error result, and an abstract
 * base that owns the endpoint, login data and UdpClient. Connect and Disconnect catch socket
 * exceptions and return them as AmbientResponse objects instead of throwing. Disconnect drops the
 * client, and Connect rebuilds it, so a link can be opened again after closing. Subclasses supply
 * listening, frame building and sending.
 */
using NorroTor.Interfaces;
using NorroTor.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Text;
using System.Net;
using Utilities;

namespace NorroTor
{
	public class AmbientTools
	{
		/// <summary>
		/// Returns the length as two bytes in the machine's byte order (little-endian on common
		/// platforms). The ushort cast wraps lengths above 65535, so 70000 becomes 4464.
		/// </summary>
		public byte[] GetLengthOfPacket(byte[] data)
		{
			return BitConverter.GetBytes((ushort)data.Length);
		}
		/// <summary>
		/// A single-byte length keeps only the low 8 bits, so a 300-byte array gives 44.
		/// </summary>
		public byte GetLengthData(byte[] data)
		{
			return (byte)data.Length;
		}

		public byte[] ConverterShortToBytes(short data)
		{
			return BitConverter.GetBytes(data);
		}
		public byte[] ConverterUShortToBytes(ushort data)
		{
			return BitConverter.GetBytes(data);
		}
		public byte[] ConverterUIntToBytes(uint data)
		{
			return BitConverter.GetBytes(data);
		}
		/// <summary>
		/// ASCII encoding replaces any character above 127 with '?', so such text does not survive
		/// a round trip through ConverterBytesToASCII.
		/// </summary>
		public byte[] ConverterStringToBytes(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		public string ConverterBytesToASCII(byte[] data)
		{
			return Encoding.ASCII.GetString(data);
		}
		/// <summary>
		/// These readers always start at offset 0 and ignore any extra bytes. A shorter array than
		/// the target type (2 bytes here) throws an ArgumentException, and a null array throws an
		/// ArgumentNullException.
		/// </summary>
		public short ConverterBytesToShort(byte[] data)
		{
			return BitConverter.ToInt16(data, 0);
		}
		public ushort ConverterBytesToUShort(byte[] data)
		{
			return BitConverter.ToUInt16(data, 0);
		}
		public int ConverterBytesToInt(byte[] data)
		{
			return BitConverter.ToInt32(data, 0);
		}
		public uint ConverterBytesToUInt(byte[] data)
		{
			return BitConverter.ToUInt32(data, 0);
		}
		public long ConverterBytesToLong(byte[] data)
		{
			return BitConverter.ToInt64(data, 0);
		}
		public ulong ConverterBytesToULong(byte[] data)
		{
			return BitConverter.ToUInt64(data, 0);
		}
	}

	/// <summary>
	/// Looks up event descriptions by their numeric code, and all keys fall into groups with
	/// 0x0001, 0x0002 or 0x0003 in their upper 16 bits. Dictionary.Add throws on a repeated key, so
	/// a new entry needs an unused code. The same text may appear under different codes.
	/// </summary>
	public class EventAmbient:Dictionary<uint, string>
	{
		public EventAmbient()
		{
			Add(0x00010001, "Absence of 5V in function part");
			Add(0x00010002, "Absence of 12V in function part");
			Add(0x00010003, "Absence of 12V in function part");
			Add(0x00010011, "Absence of 5V in control part");
			Add(0x00010012, "Absence of 12V in control part");
			Add(0x00010013, "Absence of 12V in control part");
			Add(0x00010021, "Error of supply control module in function part");
			Add(0x00010022, "Error of supply control module in control part");
			Add(0x00010101, "Device restarted or does not answer");
			Add(0x00010102, "Control line input broken");
			Add(0x00010103, "Control line input short circuit");
			Add(0x00010104, "Speaker line grounded");
			Add(0x00010105, "Speaker line short circuit");
			Add(0x00010106, "File integration error");
			Add(0x00010107, "Speaker line impedance error");
			Add(0x00010108, "Speaker line broken");
			Add(0x00010109, "Speaker line EOL error");
			Add(0x00010110, "Audio path broken");
			Add(0x00010111, "Fault of battery");
			Add(0x00010112, "Backup power supply");
			Add(0x00010113, "Mains supply error");
			Add(0x00010114, "Amplifier overheated");
			Add(0x00010115, "Fuse error");
			Add(0x00010116, "General Error");
			Add(0x00010117, "Error of 48V supply");
			Add(0x00010118, "Error in communication with Island");
			Add(0x00010119, "Error of link in loop");
			Add(0x00010120, "Error of 48V supply");
			Add(0x00010121, "High battery circuit resistance");
			Add(0x00010122, "Fiber optic link is not properly connected");
			Add(0x00010130, "Active cooling problem");
			Add(0x00010131, "Amplifier overheated");
			Add(0x00010132, "Microphone error");
			Add(0x00010133, "Temperature sensor error");
			Add(0x00010134, "Fault of power supply");
			Add(0x00010135, "Low battery voltage");
			Add(0x00010136, "Missing battery or defective fuses");
			Add(0x00010137, "No calibration");
			Add(0x00010138, "Calibration file damaged");
			Add(0x00010200, "Absence of alarm microphone");
			Add(0x00010201, "Absence of alarm button");
			Add(0x00010202, "Backup audio path broken");
			Add(0x00010203, "CPLD verification failed");
			Add(0x00010204, "Alarm microphone audio path error");
			Add(0x00010205, "Hardware general error");
			Add(0x00010206, "Error from control input");
			Add(0x00010207, "State integration error");
			Add(0x00010208, "Absence of test generator");
			Add(0x00010209, "Measure error");
			Add(0x00010210, "Incorrect number of connected extensions");
			Add(0x00020001, "Overcurrent at 5V in function part");
			Add(0x00020002, "Overcurrent at 12V in function part");
			Add(0x00020003, "Overcurrent at -12V in function part");
			Add(0x00020011, "Overcurrent at 5V in control part");
			Add(0x00020012, "Overcurrent at 12V in control part");
			Add(0x00020013, "Overcurrent at -12V in control part");
			Add(0x00020021, "Supply overheated in function part");
			Add(0x00020022, "Supply overheated in control part");
			Add(0x00020031, "Redundant operation of the power system");
			Add(0x00020101, "Standby mode activation");
			Add(0x00020102, "Standby mode deactivation");
			Add(0x00020103, "Device initialization error");
			Add(0x00030101, "Alarm mode activation");
			Add(0x00030102, "Alarm mode deactivation");
			Add(0x00030103, "Event activation");
			Add(0x00030104, "Event deactivation");
			Add(0x00030105, "Matrix activation");
			Add(0x00030106, "Matrix deactivation");
			Add(0x00030107, "Failure accepted");
			Add(0x00030108, "Failure cancellation");
			Add(0x00030109, "Device started");
			Add(0x00030110, "Connection activated/deactivated");
			Add(0x00030111, "Input state changed");
			Add(0x00030112, "Output state changed");
			Add(0x00030113, "SD card diagnostic");
			Add(0x00030119, "Backup link activation");
		}
	}

	public class AmbientResponse : IAmbientResponce
	{
		public bool hasError { get; set; }
		public string errorMssg { get;set; }
		
		public AmbientResponse()
		{}
		/// <summary>
		/// hasError set to false means success, and the message then defaults to an empty string.
		/// </summary>
		public AmbientResponse(bool error, string mssg = "")
		{
			hasError = error;
			errorMssg = mssg;
		}
	}

	public abstract class AmbientUdpBaseCom
	{
		protected System.Net.IPEndPoint ipEndPoint;
		public string Ip { get; private set; }
		public int Port { get; private set; }
		public SessionLayer SessionLayer { get; protected set; }
		protected UdpClient UdpClient { get; private set; }

		public LoginData LoginData { get;}

		/// <summary>
		/// IPAddress.Parse throws a FormatException on a malformed address. The UdpClient is
		/// created here but not connected, so Connect must run before any sending.
		/// </summary>
		public AmbientUdpBaseCom(string ip, int port,string login,string haslo,string security ="")
		{
			Ip = ip;
			Port = port;
			ipEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ip), port);
			UdpClient = new UdpClient();
			LoginData = new LoginData(login, haslo, security);
		}

		/// <summary>
		/// Returns false once Disconnect has nulled the client. Otherwise it reflects the socket's
		/// Connected flag, which becomes true after UdpClient.Connect sets the default remote
		/// endpoint.
		/// </summary>
		public bool IsConnected
		{
			get
			{
				if (this.UdpClient == null)
				{
					return false;
				}
				if (this.UdpClient.Client == null)
				{
					return false;
				}
				return this.UdpClient.Client.Connected;
			}
		}
		public IAmbientResponce Connect()
		{
			IAmbientResponce result;
			try
			{
				// UdpClient is null only after a successful Disconnect, so a fresh client and
				// endpoint are built here from the stored Ip and Port.
				if(UdpClient == null)
				{
					ipEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(Ip), Port);
					UdpClient = new UdpClient();
				}
				if (!IsConnected)
				{
					UdpClient.Connect(ipEndPoint);
					result = new AmbientResponse(false);
				}
				else
				{
					// A second Connect is reported with hasError true, even though the link stays
					// usable.
					result = new AmbientResponse(true, "Already connected");
				}
			}
			catch (Exception ex)
			{
				// Callers see only the message, while the full exception with its stack trace goes
				// to the log file.
				result = new AmbientResponse(true, ex.Message);
				LogsTools.AddLogToFile(ex.ToString());
			}
			return result;
		}

		public IAmbientResponce Disconnect()
		{
			// When the close succeeds, result stays null. Callers therefore get null on success
			// and a response object only on failure.
			IAmbientResponce result = null;
			try
			{
				if(IsConnected)
				{
					UdpClient.Close();
					// A closed UdpClient is disposed and cannot be reused. Clearing it lets
					// IsConnected return false and lets Connect build a new one.
					UdpClient = null;
				}
				else
				{
					result = new AmbientResponse(true, "Not cennect");
				}
			}
			catch (Exception ex)
			{
				result = new AmbientResponse(true, ex.Message);
				LogsTools.AddLogToFile(ex.ToString());
			}
			return result;
		}

		protected abstract void Listening();
		/// <summary>
		/// Subclasses turn a typed request into the raw bytes of a frame, and these helpers can
		/// supply its length and field bytes.
		/// </summary>
		protected abstract byte[] GetMssgBuilidFrame<T>(T request);
		protected abstract void SendFrame();
	}
}
