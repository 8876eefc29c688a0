/*
 * Connects to a CDG fire and security control panel over Modbus, either RTU on a serial port or
 * TCP to an Ethernet module, and keeps its state in step with the application. ForceConnect builds
 * the transport, checks it with one register read, groups the register addresses of child
 * detectors, inputs and outputs into block reads, then starts a background polling thread. Each
 * pass of AskForStates reads the central status word and then the detector, input and output
 * blocks, re-reading the central word between groups. Central status words go into a trouble cache
 * whose change events write alarm and damage logs and set device states. Time and erase commands
 * are sent separately, time through a USB configuration connector and erase through Modbus.
 */
using IntegrationsCommunication;
using IntegrationsCommunication.Modbus;
using IntegrationsCommunication.Modbus.Message;
using Logs.Enum;
using Calsavex.NIS.Common.CDG;
using Calsavex.NIS.Common.DeviceTrouble;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Описывает охранно-пожарную централь модели CDG
	/// </summary>
	[Serializable]
	public class CDGCentral : CommonSystem, IDeviceTrouble, ICDGPossibleDamage, IUpdateConfiguration
	{
		#region Fields

		/// <summary>
		/// The poll loop runs only while this field still refers to the running thread, so
		/// Disconnect nulling it stops the old thread even if a new one is later started.
		/// </summary>
		[NonSerialized]
		private Thread AskStateThread;

		/// <summary>
		/// TCP connection used only when CommunicationType is not USB; CloseModbus closes and nulls
		/// it.
		/// </summary>
		[NonSerialized]
		private TcpClient client;
		/// <summary>
		/// Modbus master over the serial port or TCP client; every poll and command goes through
		/// it. CloseModbus sets it to null, and the poll loop checks for null to stop mid-pass.
		/// </summary>
		[NonSerialized]
		private ModbusMaster master;

		/// <summary>
		/// Recreated on every InitializeCommunication with port "COM" + USBPort; used only by the
		/// time get and set calls, which open and close it on each call.
		/// </summary>
		[NonSerialized]
		[XmlIgnore]
		public CDGUSBConfigurationConnector UsbConnector;
		/// <summary>
		/// CloseModbus sets this to null, so SetSerialSettings recreates it before every serial
		/// connection.
		/// </summary>
		[NonSerialized]
		protected SerialPort serialport = new SerialPort();

		/// <summary>
		/// Cleared by Disconnect to end the poll loop; set by InitAskThread before the thread
		/// starts.
		/// </summary>
		bool canAskForState;

		/// <summary>
		/// Block read lists built at connect time by CalculateRegisters from the child elements'
		/// register addresses; AskForStates walks them on every pass, so they reflect the
		/// configuration as it was at the last connect.
		/// </summary>
		List<CDGSlaveRegistersToRead> detectorsRegisters = new List<CDGSlaveRegistersToRead>();
		List<CDGSlaveRegistersToRead> inputsRegisters = new List<CDGSlaveRegistersToRead>();
		List<CDGSlaveRegistersToRead> OutputsRegisters = new List<CDGSlaveRegistersToRead>();

		/// <summary>
		/// Not serialized, so after deserialization it is null and the CDGStatusCache property
		/// rebuilds it and subscribes the change handler again.
		/// </summary>
		[NonSerialized]
		private CDGStatusCache cdgStatusCache;
		private BaseTroubleCache _troubleCahe;
		#endregion

		#region Properties

		/// <summary>
		/// Таймаут последовательного порта (в секундах)
		/// </summary>
		public int RSTimeout
		{
			// Seconds; SetSerialSettings multiplies by 1000 for the port's read and write
			// timeouts, and the parameterless constructor turns 0 into 1.
			get;
			set;
		}

		/// <summary>
		/// Базовый адрес
		/// </summary>
		public byte SlaveAddress
		{
			get;
			set;
		}

		/// <summary>
		/// Номер COM-порта
		/// </summary>
		public int Com
		{
			get;
			set;
		}

		/// <summary>
		/// Название COM-порта
		/// </summary>
		[XmlIgnore]
		public string PortName
		{
			get
			{
				// Built from Com, so Com 3 gives "COM3"; SetSerialSettings assigns it to the
				// Modbus serial port.
				return "COM" + Com;
			}
		}

		/// <summary>
		/// Скорость последовательного порта в бодах
		/// </summary>
		public int BaudRate
		{
			get;
			set;
		}

		/// <summary>
		/// Определяет протокол проверки четности для последовательного порта
		/// </summary>
		public Parity ParityRS
		{
			get;
			set;
		}

		/// <summary>
		/// Стандартная длина байта в последовательном порте
		/// </summary>
		public int DataBits
		{
			get;
			set;
		}

		/// <summary>
		/// Количество стоповых бит, используемых в последовательном порте
		/// </summary>
		public StopBits StopBitsRS
		{
			get;
			set;
		}

		/// <summary>
		/// Флаг для управления линией запроса на отправку в последовательном порте
		/// </summary>
		public bool RtsEnable
		{
			get;
			set;
		}

		/// <summary>
		/// Флаг для установки линии терминала данных в последовательном порте
		/// </summary>
		public bool DtrEnable
		{
			get;
			set;
		}

		/// <summary>
		/// IP-адрес модуля Ethernet
		/// </summary>
		public string IP
		{
			get;
			set;
		}

		/// <summary>
		/// Порт модуля Ethernet
		/// </summary>
		public int Port
		{
			get;
			set;
		}

		/// <summary>
		/// Порт для соединения и чтения конфигурации с центрального блока USB порта
		/// </summary>
		public int USBPort
		{
			// Separate from Com: this port number is used only for the USB configuration
			// connector, not for Modbus polling.
			get;
			set;
		}

		/// <summary>
		/// ип подключения к центру
		/// </summary>
		public CDGCommunicationType CommunicationType
		{
			get;
			set;
		}

		/// <summary>
		/// Chooses the detector limit in SetMaxDetectors, which is passed as a byte to the USB
		/// connector.
		/// </summary>
		public CDGCentralType CentralType
		{
			get;
			set;
		}

		/// <summary>
		/// Максимальное число детекторов системы CDG
		/// </summary>
		[XmlIgnore]
		public int MaxDetectorsCount
		{
			// Computed on each read from CentralType rather than stored, so changing CentralType
			// takes effect at once.
			get { return SetMaxDetectors(); }
		}

		#region Trouble Cache Implementation
		/// <summary>
		/// Cash Trouble
		/// </summary>
		[XmlIgnore]
		private CDGStatusCache CDGStatusCache
		{
			get
			{
				// Created lazily and subscribed once, so TroubleChanged is handled by this object
				// exactly once per cache instance.
				if (cdgStatusCache == null)
				{
					cdgStatusCache = new CDGStatusCache();
					cdgStatusCache.TroubleChanged += TroubleCache_TroubleChanged;
				}
				return cdgStatusCache;
			}
		}

		/// <summary>
		/// Возможные повреждения
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public BaseTroubleCache troubleCahe
		{
			get
			{
				if (_troubleCahe == null)
				{
					// Built once on first use from this central by CDGTools; it holds which
					// troubles are active and mirrors them to the server.
					_troubleCahe = CDGTools.GenerateTroubleCache(this);
				}
				return _troubleCahe;
			}
		}

		/// <summary>
		/// Handles trouble status changes
		/// </summary>
		/// <param name="e"></param>
		private void TroubleCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
		{
			// Translated descriptions of the alarm kinds, used to tell whether the changed trouble
			// text is an alarm level or an ordinary damage.
			List<string> alarms = CDGStatusCache.GetAlarms().Select(x => Translation.dictionary.Instance[x.Description()]).ToList();
			switch (e.action)
			{
				case TroubleAction.add:
					{
						// An add for a trouble that is already active is ignored, so a status word
						// repeated on every poll produces only one log.
						if (troubleCahe.IsActiveTrouble(e.value)) return;
						if (alarms.Any(x => x == e.value))
						{
							//сработал ПО и был сброшен в предыдущем запросе - фиксируем, тк могли быть потеряны пакеты
							LogType type = LogType.AlarmFromControllerSet;
							// Default alarm log type, replaced by the second or third level type
							// when the translated text matches that level; a text matching neither
							// keeps the first level type.
							if (e.value == Translation.dictionary.Instance[CDGDamageType.SecondAlarm.Description()])
								type = LogType.SecondAlarmFromPanelSet;
							if (e.value == Translation.dictionary.Instance[CDGDamageType.ThirdAlarm.Description()])
								type = LogType.ThirdLevelAlrmFromControllerSet;

							Alarm l = new Alarm(type, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now);
							if (l != null)
								Kernel.Instance.AddLog(l);

							// The alarm state is set only if not already active, but alarmProgram
							// is set on every new alarm trouble.
							if (!HasActive(State.alarm))
								Kernel.Instance.SetState(this, State.alarm);

							Kernel.Instance.SetState(this, State.alarmProgram);
						}
						else
						{
							// Any trouble text not in the alarm list is logged as damage and sets
							// the damage state once.
							Damage d = new Damage((LogType)29, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now);
							if (d != null)
								Kernel.Instance.AddLog(d);

							if (!HasActive(State.damage))
								Kernel.Instance.SetState(this, State.damage);
						}
						// Marks the trouble active in the cache, which makes the check above skip
						// later adds of the same value.
						troubleCahe.setTroubleOnServer(e.value);
					}; break;
				case TroubleAction.remove:
					{
						// Removal logs only a trouble that the cache holds as active, so a remove
						// for an unknown value writes no log and no server update.
						if (troubleCahe.IsActive() && troubleCahe.IsActiveTrouble(e.value))
						{
							if (alarms.Any(x => x == e.value))
							{
								DeviceLog l = null;
								LogType type = LogType.AlarmFromControllerReset;
								if (e.value == Translation.dictionary.Instance[CDGDamageType.SecondAlarm.Description()])
									type = LogType.SecondAlarmFromControllerReset;
								if (e.value == Translation.dictionary.Instance[CDGDamageType.ThirdAlarm.Description()])
									type = LogType.ThirdLevelAlarmFromControllerReset;
								l = new DeviceLog(type, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now);
								if (l != null)
									Kernel.Instance.AddLog(l);
							}
							else
							{
								DeviceLog l = null;
								l = new DeviceLog((LogType)30, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now);
								if (l != null)
									Kernel.Instance.AddLog(l);
							}
							troubleCahe.unsetTroubleOnServer(e.value);
						}
						// The damage state is cleared once no trouble other than an alarm remains active.
						if (!troubleCahe.GetPossibleTroubleTypes().Any(x => !alarms.Contains(x) && troubleCahe.IsActiveTrouble(x)) && HasActive(State.damage))
							Kernel.Instance.SetState(this, State.damage, false);
					}; break;
			}
		}
		#endregion

		#endregion

		#region Constructors
		/// <summary>
		/// Конструктор
		/// </summary>
		public CDGCentral()
		{
			// XmlSerializer needs a public parameterless constructor; it sets properties
			// afterwards, so a stored RSTimeout overwrites this default of 1.
			if (RSTimeout == 0)
				RSTimeout = 1;// seconds
		}
		/// <summary>
		/// Конструктор инициализирует имя, номер COM-порта и скорость
		/// </summary>
		/// <param name="name"></param>
		public CDGCentral(string name, int comNb, int baudRate) :
			base(name)
		{
			// Serial defaults for a new central: 8 data bits, no parity, one stop bit, RTS and DTR
			// off, 1 second timeout.
			ParityRS = Parity.None;
			DataBits = 8;
			StopBitsRS = StopBits.One;
			RtsEnable = false;
			DtrEnable = false;
			Com = comNb;
			BaudRate = baudRate;
			RSTimeout = 1;// seconds
		}
		#endregion

		#region Methods
		/// <summary>
		/// Устанавливает максимальное число детекторов
		/// </summary>
		private int SetMaxDetectors()
		{
			// Per-model detector limit; any model not listed here, including the default enum
			// value, gets 16.
			if (CentralType == CDGCentralType.CDG6000_99) return 99;
			if (CentralType == CDGCentralType.mCDG6000_2) return 2;
			if (CentralType == CDGCentralType.mCDG6000_4) return 4;
			if (CentralType == CDGCentralType.mCDG6000_8) return 8;

			return 16;
		}

		/// <summary>
		/// Устанока последовательного порта
		/// </summary>
		protected void SetSerialSettings()
		{
			if (serialport == null)
				serialport = new SerialPort();

			// SerialPort does not allow some settings such as PortName to change while open, so
			// the port is closed first; callers open it afterwards.
			if (serialport.IsOpen)
				serialport.Close();

			serialport.BaudRate = BaudRate;
			serialport.PortName = PortName;
			serialport.DataBits = DataBits;
			serialport.StopBits = StopBitsRS;
			serialport.Parity = ParityRS;
			serialport.RtsEnable = RtsEnable;
			serialport.DtrEnable = DtrEnable;
			// Seconds to milliseconds: RSTimeout 1 gives 1000 ms for both read and write.
			serialport.ReadTimeout = RSTimeout * 1000;
			serialport.WriteTimeout = RSTimeout * 1000;
		}

		/// <summary>
		/// Инициализирует связь с центральным прибором
		/// </summary>
		/// <returns></returns>
		private bool InitializeCommunication()
		{
			try
			{
				// A new USB connector is made on every connect so it picks up the current USBPort
				// and MaxDetectorsCount.
				UsbConnector = new CDGUSBConfigurationConnector(new CDGConfigurationLogger(Name), "COM" + USBPort.ToString(), (byte)MaxDetectorsCount);

				// Any previous master is closed before a new transport is made, so a reconnect
				// does not leave the old one open.
				master?.Close();
				if (CommunicationType == CDGCommunicationType.USB)
				{
					serialport?.Close();
					SetSerialSettings();
					// USB mode means Modbus RTU over the serial port, with the settings applied
					// just above; OnLog receives transport exceptions.
					master = ModbusSerialMaster.CreateRTU(serialport, this.OnLog);
				}
				else
				{
					client?.Close();
					// The TcpClient constructor connects at once, so an unreachable IP or port
					// throws here and the catch returns false.
					client = new TcpClient(IP, Port);
					master = ModbusTCPMaster.CreateIp(client, this.OnLog);
				}

				// Success needs a master and a positive reply from its own connection check; a
				// null master gives false.
				return master?.CheckIfConnected() ?? false;
			}
			catch (Exception ex)
			{
				LogsTools.AddErrorToFileWithInnerExceptions("CDG InitializeCommunication Error:", ex);
				return false;
			}
		}
		protected override void OnConfigurationHasChangedEvent(object sender, ConfigurationHasChangedEventArgs e)
		{
			// Dropping the connection on a configuration change means the next connect rebuilds
			// the register lists from the new child elements.
			if (IsConnected) Disconnect();
		}

		#region Modbus
		/// <summary>
		/// Обрабатывает и высчитывает список регистров для последующего опроса состояния детекторов
		/// </summary>
		/// <param name="keyList"></param>
		/// <returns></returns>
		private List<CDGSlaveRegistersToRead> CalculateRegisters(List<ushort> keyList)
		{
			// Turns a sorted address list into block reads of consecutive addresses, capped at 125
			// registers per block. Example: [3,4,5,9,10] gives (3, count 3) and (9, count 2), and
			// the loop stops when 9 + 2 - 1 reaches the maximum 10. An empty list gives an empty
			// result.
			List<CDGSlaveRegistersToRead> ReadRegisters = new List<CDGSlaveRegistersToRead>();
			if (keyList.Count > 0)
			{
				ushort keyCounter;
				byte RegCounter;
				int i = 0;
				do
				{
					keyCounter = keyList[i];
					RegCounter = 1;

					// i moves forward with j, so after a gap break i already points at the start
					// of the next run.
					for (int j = i; j < keyList.Count - 1; j++)
					{
						i++;
						if (keyList[j + 1] - keyList[j] != 1)
							break;
						RegCounter++;
						if (RegCounter == 125) //по стандарту, не может быть больше 125 регистров
							break;
					}

					// Every block is tagged with this central's SlaveAddress and the run's first
					// address and length.
					ReadRegisters.Add(new CDGSlaveRegistersToRead((ushort)SlaveAddress, keyCounter, RegCounter));

				}
				while ((keyCounter + RegCounter - 1) < keyList.Max());
			}

			return ReadRegisters;
		}

		private void CreateDetectorsRegisters()
		{
			if (detectorsRegisters != null)
				detectorsRegisters.Clear();

			// Ordering is needed because CalculateRegisters only joins neighbours that differ by
			// exactly 1.
			var regList = this.GetCurrentCDGElements(this.Id).OfType<CDGBaseElement>().OrderBy(x => x.RegisterAddress).Select(x => (ushort)x.RegisterAddress).ToList();
			this.detectorsRegisters = this.CalculateRegisters(regList);

			LogsTools.AddLogToFile("Detectors registers " + string.Join(" | ", detectorsRegisters), this.Name);
		}

		private void CreateOutputsRegisters()
		{
			if (OutputsRegisters != null)
				OutputsRegisters.Clear();

			List<AppObject> elements = this.GetCurrentCDGElements(Id);
			// Coil outputs and magnetic outputs are grouped separately, so addresses from the two
			// kinds are never merged into one block even when adjacent.
			var list = elements.OfType<CDGOutput>().OrderBy(x => x.RegisterAddress).Select(x => (ushort)x.RegisterAddress).ToList();
			var tempList = elements.OfType<CDGMagOutput>().OrderBy(x => x.RegisterAddress).Select(x => (ushort)x.RegisterAddress).ToList();

			OutputsRegisters = this.CalculateRegisters(list);
			OutputsRegisters.AddRange(this.CalculateRegisters(tempList));
			LogsTools.AddLogToFile("outputs registers " + string.Join(" | ", OutputsRegisters), this.Name);
		}

		private void CreateInputRegisters()
		{

			if (inputsRegisters != null)
				inputsRegisters.Clear();

			var regList = this.GetCurrentCDGElements(Id).OfType<CDGInput>().OrderBy(x => x.RegisterAddress).Select(x => (ushort)x.RegisterAddress).ToList();
			this.inputsRegisters = this.CalculateRegisters(regList);

			LogsTools.AddLogToFile("inputs registers " + string.Join(" | ", inputsRegisters), this.Name);
		}

		private string GetFunction(byte code)
		{
			// Names the common Modbus read and write function codes for error messages; any other
			// code is shown as its decimal value, e.g. 0x10 gives "16".
			var functionCode = code.ToString();
			switch (code)
			{
				case 0x01:
					functionCode = "ReadCoils";
					break;
				case 0x02:
					functionCode = "ReadDiscreteInputs";
					break;
				case 0x03:
					functionCode = "ReadHoldingInputRegisters";
					break;
				case 0x04:
					functionCode = "ReadInputRegisters";
					break;
				case 0x05:
					functionCode = "WriteSingleCoil";
					break;
				case 0x06:
					functionCode = "WriteSingleRegister";
					break;
				default:
					break;
			}
			return functionCode;
		}


		private bool CheckIfConnected(out string message)
		{
			var result = false;
			message = "";
			try
			{
				if (master != null)
				{
					CommunicationModbusExceptionCode code = 0;
					// Test read of one holding register at address 0; a non-zero exception code
					// means the panel did not answer properly.
					var response = master.ReadHoldingInputRegisters(SlaveAddress, 0, 1, ref code);

					// With a response, the message names its slave address, function and exception
					// code; without one, it is the code's enum name.
					if (code != 0)
					{
						if (response != null)
						{
							message = Translation.dictionary.Instance["Address"] + ": " + response.SlaveAddress + " " + Translation.dictionary.Instance["Command"] + ": " + GetFunction(response.FunctionCode) + " " + Translation.dictionary.Instance["ModbusCommunicationError"] + ": " + response.ExceptionCode;
						}
						else
							message = code.ToString();

						result = false;
					}
					else
						result = true;
				}
			}
			catch (Exception ex)
			{
				message = ex.Message;
				OnLog(ex);
			}
			return result;
		}

		private void OnLog(Exception obj)
		{
			LogsTools.AddErrorToFileWithInnerExceptions("CDG modbus Error:", obj);
		}
		#endregion

		/// <summary>
		/// Инициализировать опрос состояния системы CDG
		/// </summary>
		private void InitAskThread()
		{
			//Check to initialize transmit/confirm thread
			if (AskStateThread == null)
			{
				// The flag is set before Start so the new thread's loop condition is already true
				// on its first check.
				canAskForState = true;
				AskStateThread = new Thread(this.AskForStates);
				// Background, so the polling thread does not keep the process alive on exit.
				AskStateThread.IsBackground = true;
				AskStateThread.Name = "CDG-StateThread";
				AskStateThread.Start();
			}
		}

		/// <summary>
		/// Запросить состояние центрального прибора
		/// </summary>
		/// <returns></returns>
		private bool AskForCentralState(ref CommunicationModbusExceptionCode code)
		{
			bool result = false;
			code = 0;

			// Register 0 holds the central status word; the same read is repeated between groups
			// during a poll pass.
			ushort[] response = master.ReadDataFromHoldingInputRegisters(SlaveAddress, 0, 1, ref code);

			if (response != null)
				LogsTools.AddLogToFile($"CDG output Modbus response SlaveAddress {SlaveAddress} startAddress {0} registers {1} exception {code} Data {string.Join(",", response)}", this.Name);

			result = code == 0;
			if (result)
			{
				for (var i = 0; i < response.Length; i++)
				{
					// The alarm state follows the alarm bit both ways: set on a rising bit and
					// cleared on a falling one, each only on a change.
					CDGCentralState state = new CDGCentralState(response[i]);
					if (state.IsAlarm && !HasActive(State.alarm))
						Kernel.Instance.SetState(this, State.alarm, true);
					else if (!state.IsAlarm && HasActive(State.alarm))
						Kernel.Instance.SetState(this, State.alarm, false);

					// Each status word is split into trouble statuses; feeding them to the cache
					// raises TroubleChanged for each added or removed trouble.
					var tempStatus = CDGTools.GetDamageDescription(this, response[i]);
					foreach (CDGTroubleStatus item in tempStatus)
					{
						this.UpdateStatusInfo(item);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Вернуть состав контроллера CDG 6000
		/// </summary>
		/// <returns></returns>
		public List<AppObject> GetCurrentCDGElements(long id)
		{
			// Depth-first walk of AppObjects from the given parent, adding each child before its
			// own descendants; each Find method below rebuilds this whole list on every call.
			List<AppObject> result = new List<AppObject>();

			var childrenList = AppObjects.Instance.GetAppObjectsForParentId(id);
			foreach (AppObject element in childrenList)
			{
				result.Add(element);

				var childs = this.GetCurrentCDGElements(element.Id);
				if (childs.Any())
				{
					result.AddRange(childs);
				}
			}

			return result;
		}

		/// <summary>
		/// Find detector by idNumber
		/// </summary>
		private AppObject FindDevice(int number)
		{
			return this.GetCurrentCDGElements(this.Id).OfType<CDGBaseElement>().Where(x => x.RegisterAddress == number).FirstOrDefault();
		}

		private AppObject FindInput(int number)
		{
			return this.GetCurrentCDGElements(this.Id).OfType<CDGInput>().Where(x => x.RegisterAddress == number).FirstOrDefault();
		}

		private AppObject FindOutput(int number)
		{
			// Matches any child implementing ICDGOutput, then casts back to AppObject for the
			// connection state calls.
			return GetCurrentCDGElements(this.Id).OfType<ICDGOutput>().ToList().Where(x => x.RegisterAddress == number).FirstOrDefault() as AppObject;
		}

		private AppObject FindZone(int number)
		{
			return this.GetCurrentCDGElements(this.Id).OfType<CDGZone>().Where(x => x.ZoneNb == number).FirstOrDefault();
		}

		private void SetDisconnectedElement(CDGSlaveRegistersToRead Reg, CDGElemType type)
		{
			AppObject obj = null;

			if (type == CDGElemType.Detector)
			{
				// Indices 1 to RegistersNb map to StartAddress through StartAddress + RegistersNb
				// - 1, the same range as the other branch.
				for (int i = 1; i < Reg.RegistersNb + 1; i++)
				{
					obj = FindDevice(Reg.StartAddress + (i - 1));
					if (obj != null)
						obj.SetConnectedState(false);
				}
			}
			else
			{
				for (int i = 0; i < Reg.RegistersNb; i++)
				{
					if (type == CDGElemType.Input)
						obj = FindInput(Reg.StartAddress + i);
					else if (type == CDGElemType.Output)
						obj = FindOutput(Reg.StartAddress + i);

					if (obj != null)
						obj.SetConnectedState(false);
				}
			}
			obj = null;
		}

		private void SetElementState(ushort[] resp, CDGSlaveRegistersToRead Reg, CDGElemType type)
		{
			AppObject obj = null;

			if (resp != null)
			{
				if (type == CDGElemType.Detector)
				{
					// Detector reads start one register early, so resp[0] is skipped and resp[i]
					// belongs to address StartAddress + i - 1; e.g. StartAddress 5 puts resp[1] at
					// address 5.
					for (int i = 1; i < resp.Length; i++)
					{
						if (type == CDGElemType.Detector)
							obj = FindDevice(Reg.StartAddress + (i - 1));

						if (obj != null)
						{
							var item = obj as ICDGElement;
							if (item != null)
							{
								if (!item.SetElementLogAndState(resp[i]))
									obj.SetConnectedState(false);
								else
								{
									//если ответ есть, то нижестоящий тоже доступен
									var child = item as CDGBaseElement;
									// A detector that answered passes the same word to its zone,
									// which is marked disconnected only if it rejects that word.
									if (child != null)
									{
										AppObject o = FindZone(child.Zone);
										if (o != null)
											if (!((ICDGElement)o).SetElementLogAndState(resp[i]))
												o.SetConnectedState(false);
									}
								}
							}
							obj = null;
						}
					}
				}
				else
				{
					// Inputs and outputs are read from StartAddress with no offset, so resp[i]
					// belongs to StartAddress + i.
					for (int i = 0; i < Reg.RegistersNb; i++)
					{
						if (type == CDGElemType.Input)
							obj = FindInput(Reg.StartAddress + i);
						else if (type == CDGElemType.Output)
							obj = FindOutput(Reg.StartAddress + i);

						if (obj != null)
						{
							var item = obj as ICDGElement;
							if (item != null)
							{
								if (!item.SetElementLogAndState(resp[i]))
									obj.SetConnectedState(false);
								else
									obj = null;
							}
						}
					}
				}
			}
		}

		private void InsertModbusLogErr(CommunicationModbusExceptionCode code, string elemType)
		{
			// Only OTHER_PROTOCOL_ERROR is written to the device log; other codes are left to the
			// per-element disconnected states.
			if (code == CommunicationModbusExceptionCode.OTHER_PROTOCOL_ERROR)
			{
				Kernel.Instance.AddLog(new DeviceLog((LogType)81, this, this.Name, Translation.dictionary.Instance["ModbusCommunicationError"] + ": " + elemType, DateTime.Now));
			}
		}

		private ushort[] ReadData(CDGSlaveRegistersToRead Reg, CDGElemType type, ref CommunicationModbusExceptionCode centralCode)
		{
			ushort[] resp = null;
			IModbusMessage message = null;

			try
			{
				if (type == CDGElemType.Detector)
				{
					// Detector blocks are read from one address before the block and one register
					// longer; e.g. StartAddress 5 with 3 registers reads addresses 4 to 7, four
					// words.
					message = master.ReadHoldingInputRegisters(SlaveAddress, (ushort)(Reg.StartAddress - 1), (ushort)(Reg.RegistersNb + 1), ref centralCode);
					resp = master.GetDataFromResponse(message);
					if (resp != null)
						LogsTools.AddLogToFile($"CDG detector Modbus response SlaveAddress {SlaveAddress} startAddress {(ushort)(Reg.StartAddress - 1)} registers {(ushort)(Reg.RegistersNb + 1)} exception {centralCode} Data {string.Join(",", resp)}", this.Name);

				}
				else if (type == CDGElemType.Input)
				{
					// Inputs use the input register function and outputs use coil reads, both at
					// the block's own start and length.
					message = master.ReadInputRegisters(SlaveAddress, Reg.StartAddress, (ushort)Reg.RegistersNb, ref centralCode);
					resp = master.GetDataFromResponse(message);
					if (resp != null)
						LogsTools.AddLogToFile($"CDG input Modbus response SlaveAddress {SlaveAddress} startAddress {Reg.StartAddress} registers {Reg.RegistersNb} exception {centralCode} Data {string.Join(",", resp)}", this.Name);
				}
				else if (type == CDGElemType.Output)
				{
					message = master.ReadCoils(SlaveAddress, Reg.StartAddress, (ushort)Reg.RegistersNb, ref centralCode);
					resp = master.GetDataFromResponse(message);
					if (resp != null)
						LogsTools.AddLogToFile($"CDG output Modbus response SlaveAddress {SlaveAddress} startAddress {Reg.StartAddress} registers {Reg.RegistersNb} exception {centralCode} Data {string.Join(",", resp)}", this.Name);
				}
			}
			catch (Exception ex)
			{
				// On an exception the code is taken from whatever message was returned, and resp
				// stays null unless it was set before the failure.
				centralCode = master.GetErrorCode(message);
				if (type == CDGElemType.Detector)
					LogsTools.AddErrorToFileWithInnerExceptions($"Read data error: Slave:{SlaveAddress} type:{type} StartAddress:{Reg.StartAddress - 1} Registers:{Reg.RegistersNb + 1}", ex);
				else
					LogsTools.AddErrorToFileWithInnerExceptions($"Read data error: Slave:{SlaveAddress} type:{type} StartAddress:{Reg.StartAddress} Registers:{Reg.RegistersNb}", ex);
			}
			return resp;
		}


		private void AskForStates()
		{
			// Exits when Disconnect clears the flag or the thread reference, or when a newer
			// thread has replaced this one.
			while (canAskForState && AskStateThread == Thread.CurrentThread)
			{
				try
				{
					CommunicationModbusExceptionCode Code = 0;
					// Each group is read only after the central status read succeeds, and the
					// central is read again between groups; if a recheck fails the connection is
					// dropped and the loop ends.
					if (AskForCentralState(ref Code))
					{
						if (master == null)
							break;
						foreach (CDGSlaveRegistersToRead item in detectorsRegisters)
						{
							if (master == null)
								break;
							var response = ReadData(item, CDGElemType.Detector, ref Code);
							if (Code != 0)
							{
								SetDisconnectedElement(item, CDGElemType.Detector);
							}
							else
							{
								Code = 0;
								SetElementState(response, item, CDGElemType.Detector);
							}
						}
						// Code holds only the result of the last block read in the group, so this
						// logs only when that final read failed with a protocol error.
						InsertModbusLogErr(Code, Translation.dictionary.Instance["Detectors"]);

						if (!AskForCentralState(ref Code))
						{
							Disconnect();
							break;
						}
						if (master == null)
							break;
						foreach (CDGSlaveRegistersToRead item in inputsRegisters)
						{
							if (master == null)
								break;
							var response = ReadData(item, CDGElemType.Input, ref Code);
							if (Code != 0)
							{
								SetDisconnectedElement(item, CDGElemType.Input);
							}
							else
							{
								Code = 0;
								SetElementState(response, item, CDGElemType.Input);
							}
						}
						InsertModbusLogErr(Code, Translation.dictionary.Instance["Inputs"]);

						if (!AskForCentralState(ref Code))
						{
							Disconnect();
							break;
						}
						if (master == null)
							break;
						foreach (CDGSlaveRegistersToRead item in OutputsRegisters)
						{
							if (master == null)
								break;
							var response = ReadData(item, CDGElemType.Output, ref Code);
							if (Code != 0)
							{
								SetDisconnectedElement(item, CDGElemType.Output);
							}
							else
							{
								Code = 0;
								SetElementState(response, item, CDGElemType.Output);
							}
						}
						InsertModbusLogErr(Code, Translation.dictionary.Instance["Outputs"]);
					}
					else
					{
						Disconnect();
					}
				}
				catch (Exception ex)
				{
					LogsTools.AddErrorToFileWithInnerExceptions("CDG AskForStates ", ex);
					if (IsConnected)
						Disconnect();
				}
			}
		}
		#region Связь по контексту

		/// <summary>
		/// Подключиться, независимо от текущего состояния коммуникации с прибором
		/// </summary>
		/// <returns>true в случае успешного подключения, false - в случае неудачи</returns>
		protected override bool ForceConnect()
		{
			try
			{
				// Its return value is unused here; MaxDetectorsCount recomputes it wherever it is
				// needed.
				SetMaxDetectors();

				if (InitializeCommunication())
				{
					string message = "";
					if (CheckIfConnected(out message))
					{
						// The register lists are rebuilt only after a successful test read, and
						// the poll thread is started last so it never sees half-built lists.
						AddLogAndSetDeviceState(LogType.DeviceConnected);

						//калькуляция регистров для опроса состояния детекторов
						CreateDetectorsRegisters();

						//калькуляция регистров для опроса состояния входов центральной
						CreateInputRegisters();

						//калькуляция регистров для опроса состояния выходов центральной
						//+ вычисление регистров для опроса состояния магнитных пусковых модулей
						CreateOutputsRegisters();

						// Does nothing if a polling thread reference is still set; Disconnect
						// clears it so a reconnect starts a fresh thread.
						InitAskThread();
					}
					else
					{
						// A failed test read closes the transport and logs the panel's message as
						// the reason.
						CloseModbus();
						AddLogAndSetDeviceState(LogType.DeviceNotConnected, message);
					}
					return IsConnected;
				}
				else
				{
					CloseModbus();
					AddLogAndSetDeviceState(LogType.DeviceNotConnected);
				}
			}
			catch (Exception ex)
			{
				LogsTools.AddErrorToFileWithInnerExceptions("CDG ForceConnect error: ", ex);
				Disconnect();
			}
			return false;
		}

		/// <summary>
		/// закрываем порт\подключение
		/// </summary>
		private void CloseModbus()
		{
			// Nulling the references after closing makes the null checks in the poll loop and in
			// SetSerialSettings work as intended.
			if (master != null)
			{
				master.Close();
				master = null;
			}
			// Only the transport for the current CommunicationType is closed; USB mode closes the
			// serial port.
			if (this.CommunicationType == CDGCommunicationType.EthmModule)
			{
				if (client != null)
				{
					client.Close();
					client = null;
				}
			}
			else
			{
				if (serialport != null)
				{
					serialport.Close();
					serialport = null;
				}
			}
		}

		/// <summary>
		/// Установить для всех дочерних объектов состояние связи
		/// </summary>
		/// <param name="condition"></param>
		protected override void SetAllChildren(bool condition)
		{
			// Applies the connection state to every descendant, not just direct children.
			var tempList = GetCurrentCDGElements(this.Id);
			if (tempList != null)
			{
				foreach (var item in tempList)
				{
					item.SetConnectedState(condition);
				}
			}
		}

		/// <summary>
		/// Отключиться
		/// </summary>
		/// <returns>true в случае успешного отключения, false - в случае неудачи</returns>
		public override bool Disconnect()
		{
			// Polling is stopped before the transport is closed so the loop sees the stop
			// condition, then all child elements are marked disconnected.
			canAskForState = false;
			AskStateThread = null;
			CloseModbus();
			AddLogAndSetDeviceState(LogType.DeviceDisconnected);
			SetAllChildren(false);
			return base.Disconnect();
		}
		#endregion
		#endregion
		#region Device type logic

		/// <summary>
		/// Возможные повреждения
		/// </summary>
		[XmlIgnore]
		public List<CDGDamageInfo> PossibleDamages
		{
			get
			{
				// Maps each central status value to the damage type it reports; a new list is
				// built on every read.
				return new List<CDGDamageInfo>()
				{
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.BatteryFault,CDGDamageType.InternalBatteryResistanceExceeded,""),
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.BatteryCharger,CDGDamageType.BatteryChargingTimeExceeded,""),
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.BatteryVoltage,CDGDamageType.LowBatteryVoltage,""),
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.PowerIn,CDGDamageType.PowerFault,""),
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.BatteryMissing,CDGDamageType.BatteryFault,""),
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.PowerLine,CDGDamageType.PowerFaultLine,""),
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.Fuzes,CDGDamageType.FuseError,""),
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.EEPROMWriting,CDGDamageType.DamageInternalDeviceMemory, ""),
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.AKCNotAnswer,CDGDamageType.AKCNotAnswer, ""),
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.FirstAlarm,CDGDamageType.FirstAlarm, ""),
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.SecondAlarm,CDGDamageType.SecondAlarm, ""),
					new CDGDamageInfo(CDGElemType.Central,CDGCentralStatesValues.ThirdAlarm,CDGDamageType.ThirdAlarm, ""),
				};
			}
		}
		/// <summary>
		/// Возможные записи в журнале событий
		/// </summary>
		[XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				// Base log types plus every type this class writes, including the numeric ones
				// used for damage set, damage reset and Modbus protocol errors.
				List<LogType> list = new List<LogType>();
				list.AddRange(base.PossibleLogTypes);
				list.Add(LogType.AlarmFromControllerSet);
				list.Add(LogType.Time);
				list.Add(LogType.AlarmFromControllerReset);
				list.Add(LogType.TimeErased);
				list.Add((LogType)29);
				list.Add((LogType)30);
				list.Add(LogType.SecondAlarmFromPanelSet);
				list.Add(LogType.SecondAlarmFromControllerReset);
				list.Add((LogType)81);
				list.Add(LogType.ThirdLevelAlrmFromControllerSet);
				list.Add(LogType.ThirdLevelAlarmFromControllerReset);
				list.Add(LogType.ModbusError);
				list.Add((LogType)0);
				return list;
			}
		}

		/// <summary>
		/// Возможные приказания
		/// </summary>
		[XmlIgnore]
		public override IEnumerable<Order> PossibleOrders
		{
			get
			{
				// The three orders handled by DoCommand; any other kind reaching DoCommand is
				// ignored.
				return new List<Order>()
				{
					new Order(OrderKind.erase),
					new Order(OrderKind.getTime),
					new TimeSetOrder(OrderKind.setTime)
				};
			}
		}

		/// <summary>
		/// Удалить все события
		/// </summary>
		private void Erase()
		{
			try
			{
				if (master != null)
				{
					CommunicationModbusExceptionCode code = 0;
					// Writes value 1 to holding register 19; a reply whose data echoes 1 is logged
					// as a successful erase.
					IModbusMessage response = master.WriteSingleRegister(SlaveAddress, 19, 1, ref code);
					if (code != 0)
					{
						Kernel.Instance.AddLog(new DeviceLog(LogType.ModbusError, this, Name, Translation.dictionary.Instance["Error on remote erasing events"], DateTime.Now));
					}
					if (response != null)
					{
						var settedValue = response as IntegrationsCommunication.Modbus.Message.WriteSingleRegister;
						// The reply must be a WriteSingleRegister message echoing 1; other replies
						// write no success log.
						if (settedValue != null && settedValue.Data[0] == 1)
						{
							Kernel.Instance.AddLog(new DeviceLog(LogType.TimeErased, this, Name, Log.GetTypeDescription(LogType.TimeErased), DateTime.Now));
						}
					}

				}
			}
			catch (Exception ex)
			{
				LogsTools.AddErrorToFileWithInnerExceptions("CDG Erase ", ex);
			}
		}

		protected override void SetTimeOnDevice(DateTime time)
		{
			try
			{
				// Time is set through the USB configuration port, not Modbus; with no connector,
				// which exists only after a connect attempt, nothing happens.
				if (UsbConnector != null)
				{
					if (!UsbConnector.IsPortOpen)
						UsbConnector.Connect();
					if (UsbConnector.IsPortOpen)
					{
						if (UsbConnector.SendForSetTime(time, true) != null)
						{
							Kernel.Instance.AddLog(new DeviceLog(LogType.Time, this, Name, Translation.dictionary.Instance["Time changed"], DateTime.Now));
						}
						else
						{
							Kernel.Instance.AddLog(new DeviceLog(LogType.ModbusError, this, Name, Translation.dictionary.Instance["Time server error"], DateTime.Now));
						}
						// The connector is closed after each command, so it is open only for the
						// length of one time request.
						UsbConnector.Disconnect();
					}
					else
					{
						Kernel.Instance.AddLog(new DeviceLog(LogType.ModbusError, this, Name, Translation.dictionary.Instance["Configuration port"] + ": COM" + USBPort.ToString() + " " + Translation.dictionary.Instance["notConnected"], DateTime.Now));
						return;
					}
				}
			}
			catch (Exception ex)
			{
				if (UsbConnector != null)
					UsbConnector.Disconnect();
				Kernel.Instance.AddLog(new DeviceLog(LogType.ModbusError, this, Name, Translation.dictionary.Instance["Time server error"], DateTime.Now));
				LogsTools.AddErrorToFileWithInnerExceptions("CDG SetTimeOnDevice ", ex);
			}
		}

		/// <summary>
		/// Выполнить приказание
		/// </summary>
		/// <param name="order"></param>
		internal override void DoCommand(Order order)
		{
			if (order != null)
			{
				// A null order is ignored.
				switch (order.Kind)
				{
					case OrderKind.erase:
						{
							Erase();
							break;
						}
					case OrderKind.setTime:
						{
							SetTime(order, false);
							break;
						}
					case OrderKind.getTime:
						{
							GetTime();
							break;
						}
				}
			}
		}

		public void GetTime()
		{
			try
			{
				if (UsbConnector != null)
				{
					if (!UsbConnector.IsPortOpen)
						UsbConnector.Connect();
					if (UsbConnector.IsPortOpen)
					{
						// Same open, send and close pattern as SetTimeOnDevice; a null reply is
						// logged as a time server error.
						TimeResponse time = UsbConnector.SendForGetTime();
						if (time != null)
						{
							Kernel.Instance.AddLog(new DeviceLog(LogType.Time, this, Name, Translation.dictionary.Instance["Time"] + " " + time.ReturnedDateTime.ToString(), DateTime.Now));
						}
						else
						{
							Kernel.Instance.AddLog(new DeviceLog(LogType.ModbusError, this, Name, Translation.dictionary.Instance["Time server error"], DateTime.Now));
						}
						UsbConnector.Disconnect();
					}
					else
					{
						Kernel.Instance.AddLog(new DeviceLog(LogType.ModbusError, this, Name, Translation.dictionary.Instance["Configuration port"] + ": " + USBPort.ToString() + " " + Translation.dictionary.Instance["notConnected"], DateTime.Now));
						return;
					}
				}
			}
			catch (Exception ex)
			{
				if (UsbConnector != null)
					UsbConnector.Disconnect();
				Kernel.Instance.AddLog(new DeviceLog(LogType.ModbusError, this, Name, Translation.dictionary.Instance["Time server error"], DateTime.Now));
				LogsTools.AddErrorToFileWithInnerExceptions("CDG GetTimeOnDevice ", ex);
			}
		}

		#region IDeviceTrouble

		/// <summary>
		/// IDeviceTrouble.UpdateStatusInfo
		/// </summary>
		/// <param name="ts"></param>
		public void UpdateStatusInfo(CDGTroubleStatus ts)
		{
			// Forwards to the status cache, whose change events drive the alarm and damage logging
			// in TroubleCache_TroubleChanged.
			CDGStatusCache.Update(ts);
		}
		#endregion

		#endregion

		public bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter, ref bool isActive, ref string message)
		{
			// Delegates the configuration write to a USB updater for this central; isActive and
			// message are passed by reference so the updater can report progress and its result.
			return new CDGUSBConfigurationUpdater(newElements, progressReporter, this.Id, this).Update(ref isActive, ref message);
		}

		#region States

		[XmlIgnore]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				// Adds alarm and damage to the base states, the two states this class sets and
				// clears.
				List<State> list = new List<State>();
				list.AddRange(base.PossibleStates);
				list.Add(State.alarm);
				list.Add(State.damage);
				return list;
			}
		}

		#endregion
	}
}
