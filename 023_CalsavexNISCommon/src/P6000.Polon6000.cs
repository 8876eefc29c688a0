/*
 * Polon6000 connects to a Polon 6000 fire panel over Modbus TCP, polls its input registers on a
 * background thread, and pushes the values into its own alarm and damage state and into the child
 * elements below it. ForceConnect opens the socket, probes register 0 on unit 1 and the permission
 * registers, and builds the slave and register map from the child elements before it starts the
 * polling thread, which reads SlaveList. On every pass the thread reads the central registers
 * before each non-central slave, and any failed central read disconnects the device. The central
 * values set alarm and damage states, write alarm transition logs and update the cached
 * InputRegisters, and trouble cache events turn into damage logs. Commit and Erase write coils on
 * unit 1, while the FTP methods check the cached ftp input register and then fetch the panel's
 * .pc6 configuration file.
 */
namespace Calsavex.NIS.Common
{
	using DeviceTrouble;
	using Essential.Integrations.Polon6000;
	using IntegrationsCommunication.FTP.Elements;
	using IntegrationsCommunication.FTP.Polon6000;
	using Logs.Enum;
	using Calsavex.NIS.Common.ClientSide;
	using Calsavex.NIS.Common.Comunication;
	using Calsavex.NIS.Common.P6000.ConfigurationXml;
	using Calsavex.NIS.Common.P6000.Slaves;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
	using System.Threading;
	using System.Xml.Serialization;
	using Utilities;
	using Utilities.Enums;
	using Utilities.ExtensionMethods;
    using Torlaren.Integrations.Polon.Common;
    using Torlaren.Integrations.Polon.P6000;

    /// <summary>
    /// Serializable class whose socket, Modbus master, polling thread and status cache fields are
    /// NonSerialized, so a deserialized instance has no live connection until ForceConnect runs
    /// again.
    /// </summary>
    [Serializable]
	public class Polon6000 : SystemIP, IPolon6000Element, IPolon6000DamageDescription, DeviceTrouble.IDeviceTrouble
	{
		/// <summary>
		/// Socket under the Modbus master. InitializeCommunication creates it and Disconnect closes
		/// and nulls it.
		/// </summary>
		[NonSerialized]
		private TcpClient masterTcpClient;

		/// <summary>
		/// Modbus master over masterTcpClient. The polling loop, Commit, Erase and the FTP methods
		/// treat a null master as "not connected" and skip their work.
		/// </summary>
		[NonSerialized]
		private IntegrationsCommunication.ModbusMaster master;

		/// <summary>
		/// Set by ForceConnect from the permission probe. When true, the central read widens from 4
		/// to 9 registers and SetDataOnElement refreshes the cached InputRegisters on every read.
		/// </summary>
		private bool hasMobusPermission = false;

		/// <summary>
		/// Polling thread. While it is non-null, StartAskingStates will not start a second one.
		/// Disconnect nulls it without joining, so a read already in flight can still finish on the
		/// old thread.
		/// </summary>
		[NonSerialized]
		private Thread AskStateThread;

		/// <summary>
		/// Loop flag read by the polling thread between reads. Disconnect clears it, and the thread
		/// then leaves at its next check rather than at once.
		/// </summary>
		private bool canAskForState = false;

		[XmlIgnore]
		private List<Slave> slaveList = null;

		/// <summary>
		/// Raw register 0 of the panel, captured on every central read. SetCentralAlarm
		/// compares bits 1 to 4 of this value against lastCentralAlarmState to decide which alarm
		/// logs to write.
		/// </summary>
		private UInt16 actualCentraAlarmState=0;

		/// <summary>
		/// Snapshot of actualCentraAlarmState, taken only when SetCentralAlarm has an alarm on/off
		/// change accepted by the kernel. Bit changes that happen while the alarm flag stays the
		/// same are therefore compared against an older value.
		/// </summary>
		private UInt16 lastCentralAlarmState;

		[NonSerialized]
		int timeout = 10000;

		[NonSerialized]
		private Essential.Integrations.Polon6000.Polon6000TroubleStatusCache polon6000StatusCache; 

		/// <summary>
		/// Created lazily by the troubleCahe property through Polon6000Tools.GenerateTroubleCache.
		/// </summary>
		private BaseTroubleCache _troubleCahe;

		private ElementTestState _testStates;

		private ElementBlockState _blockStates;

		/// <summary>
		/// Error callback handed to the Modbus master when it is created. CheckIfConnected also
		/// calls it for exceptions it catches.
		/// </summary>
		private Action<Exception> OnLog = GetLogException;

		[NonSerialized]
		private bool setFirstTimeofConnectionError = true, setFirstTimeOfConnectionLost = true;

		[XmlIgnore]
		private List<RegisterInputPairValue> _inputRegisters = new List<RegisterInputPairValue>();

		public Polon6000()
			: base()
		{ }

		/// <summary>
		/// Default addressing for a new panel: state register 1, damage register 0, Modbus unit 1.
		/// </summary>
		public Polon6000(string name, string ip, int port)
			: base(name, ip, port)
		{
            RegisterAddress = 1;
            DamageRegisterAddress = 0;
            SlaveUnitId = 1;
		}

		public string ConfigurationDescription { get; set; }


		public string DeviceType { get; set; }

        public byte SlaveUnitId { get; set; }

        public UInt16 RegisterAddress { get; set; }

		public UInt16 DamageRegisterAddress { get; set; }

		public string CRC { get; set; }

		public Polon6000Timers PolonTimers { get; set; }

		public Polon6000Bus PolonBus { get; set; }
		/// <summary>
		/// Derived from bit 0 of central register 0 in SetDataOnElement, and reset to false when
		/// the central alarm state flag is off.
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public bool CanCommitAlarm { get; set; }
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public bool CanEraseAlarm { get; set; }

		/// <summary>
		/// Static so that it can initialise the OnLog field. It writes every Modbus error with its
		/// inner exceptions to the error log.
		/// </summary>
		private static void GetLogException(Exception obj)
		{
			LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 modbus error ", obj);
		}

		/// <summary>
		/// Closes any previous master and socket first, so repeated connects do not leak them. The
		/// TcpClient constructor connects synchronously and throws on failure; the exception is
		/// logged and false is returned, leaving master as it was before.
		/// </summary>
		private bool InitializeCommunication()
		{
			try
			{
				master?.Close();
				masterTcpClient?.Close();
				masterTcpClient = new System.Net.Sockets.TcpClient(IP, Port);
				master = IntegrationsCommunication.Modbus.ModbusTCPMaster.CreateIp(masterTcpClient, OnLog);
			}
			catch (Exception ex)
			{
				LogsTools.AddErrorToFileWithInnerExceptions("Polon 6000:" + ex.ToString(), ex);
				return false;
			}
			return true;
		}


		/// <summary>
		/// Copies only when the source is also a Polon6000. For any other type nothing is copied,
		/// not even the base properties. Addressing, bus, timers, CRC and the description are
		/// copied; connection and cache state are not.
		/// </summary>
		public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
		{
			Polon6000 another = anotherAppObject as Polon6000;
			if (another != null)
			{
				base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
				this.IP = another.IP;
				this.Port = another.Port;
				PolonTimers = another.PolonTimers;
				DeviceType = another.DeviceType;
				SlaveUnitId = another.SlaveUnitId;
				RegisterAddress = another.RegisterAddress;
				DamageRegisterAddress = another.DamageRegisterAddress;
				this.CRC = another.CRC;
				this.ConfigurationDescription = another.ConfigurationDescription;
                this.PolonBus = another.PolonBus;
			}
		}

		/// <summary>
		/// Turns a Modbus function code into a readable name for error messages. Codes 1 to 6 get
		/// names, and any other code falls back to its decimal text, so 16 gives "16".
		/// </summary>
		private string GetFunction(byte code)
		{
			string command = code.ToString();

			switch (code)
			{
				case 1:
					command = "ReadCoils";
					break;

				case 2:
					command = "ReadDiscreteInputs";
					break;

				case 3:
					command = "ReadHoldingInputRegisters";
					break;

				case 4:
					command = "ReadInputRegisters";
					break;

				case 5:
					command = "WriteSingleCoil";
					break;

				case 6:
					command = "WriteSingleRegister";
					break;
			}
			return command;
		}

		/// <summary>
		/// Liveness probe: reads one input register at address 0 from unit 1, and succeeds only if
		/// the error code stays NoError. With a null master it returns false and an empty message.
		/// On an exception it returns false with the exception text as the message.
		/// </summary>
		private bool CheckIfConnected(out string message)
		{
			bool result = false;
			message = "";
			try
			{
				if (master != null)
				{
					IntegrationsCommunication.Modbus.Message.IModbusMessage readMessage;
					IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode errorCode = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
					readMessage = master.ReadInputRegisters(1, 0, 1, ref errorCode);

					if (errorCode != IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
					{
						// A returned message carries the slave address, function and exception
						// code from the panel. Without one, the error code name alone becomes the
						// message.
						if (readMessage != null)
						{
							message = Translation.dictionary.Instance["Address"] + ": " + readMessage.SlaveAddress + " " + Translation.dictionary.Instance["Command"] + ": " + GetFunction(readMessage.FunctionCode) + " " + Translation.dictionary.Instance["ModbusCommunicationError"] + ": " + readMessage.ExceptionCode;
						}
						else
						{
							message = errorCode.ToString();
						}
						LogsTools.AddLogToFile("Central Not connected, Error: " + errorCode, Name);
						result = false;
					}
					else
					{
						result = true;
						LogsTools.AddLogToFile("Central connected", Name);
					}
				}
			}
			catch (Exception ex)
			{
				message = ex.Message;
				LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 not connected", ex, Name);
				OnLog(ex);
			}
			return result;
		}

		/// <summary>
		/// Reads the five registers from address 4 on unit 1, which are addresses 4 to 8: the
		/// committing, erasing, blocking, testing and ftp entries of PossibleRegisterInputs. The
		/// data is discarded and only the error code decides the result. Exceptions are logged and
		/// give false.
		/// </summary>
		private bool CheckIfModbusPermissionsAvailable()
		{
			bool result = false;
			try
			{
				IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode exceptionErrorCode = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
				ReadInputRegisters(1, 4, 5, 0, SlaveTypes.Central, ref exceptionErrorCode);
				result = exceptionErrorCode == IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
				if (result)
				{
					LogsTools.AddLogToFile("Modbus permissions available", Name);
				}
				else
				{
					LogsTools.AddLogToFile("Modbus permissions not available", Name);
				}
			}
			catch (Exception ex)
			{
				LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 modbus permission not available ", ex, Name);
			}
			return result;
		}

		/// <summary>
		/// Connect sequence. Clear the permission flag, open the socket and master, probe register
		/// 0, probe permissions, build the register map, log the connect, then start polling.
		/// BuildRegisterList has to run before StartAskingStates because the thread works from
		/// SlaveList.
		/// </summary>
		protected override bool ForceConnect()
		{
			try
			{
				hasMobusPermission = false;
				if (InitializeCommunication())
				{
					// InitializeCommunication can return true with a socket that does not report
					// Connected; that case is logged as a failed connect.
					if (master != null && masterTcpClient.Connected)
					{
						string message;
						// The socket can be open while the panel refuses Modbus reads; that case
						// is logged as a lost connection.
						if (CheckIfConnected(out message))
						{
							hasMobusPermission = CheckIfModbusPermissionsAvailable();
							BuildRegisterList();
							AddLogAndSetDeviceState(LogType.deviceConnect);
							setFirstTimeOfConnectionLost = true;
							StartAskingStates();
						}
						else
						{
							DisconnectCentral(LogType.conLost);
						}
					}
					else
					{
						DisconnectCentral(LogType.conFailed);
					}
				}
				else
				{
					AddLogAndSetDeviceState(LogType.conFailed);
				}
			}
			catch (Exception ex)
			{
				DisconnectCentral(LogType.conFailed);
				LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 exception ForceConnect: ", ex);
			}
			// Returns IsConnected as the calls above left it, not the result of any single step.
			return IsConnected;
		}

		/// <summary>
		/// Tears the connection down first and then writes the given log and device state, so the
		/// log is recorded after the socket is closed.
		/// </summary>
		private void DisconnectCentral(LogType l, string desc = null)
		{
			Disconnect();
			AddLogAndSetDeviceState(l, desc);
		}

		/// <summary>
		/// Clears canAskForState first so the polling thread stops at its next check, and nulls the
		/// thread so a later StartAskingStates can start a new one. It then closes the master and
		/// socket, and marks every descendant and this object as disconnected; for this object that
		/// also clears its trouble caches and element snapshot.
		/// </summary>
		public override bool Disconnect()
		{
			canAskForState = false;
			AskStateThread = null;
			LogsTools.AddLogToFile(">> Disconnecting - Started ", Name);
			if (master != null)
			{
				master.Close();
				master = null;
			}

			if (masterTcpClient != null)
			{
				masterTcpClient.Close();
				masterTcpClient = null;
			}
			LogsTools.AddLogToFile(">> Disconnecting - Tcp close", Name);
			SetAllChildren(false);
			SetConnectedState(false);
			LogsTools.AddLogToFile(">> Disconnecting - End", Name);
			return base.Disconnect();
		}

		/// <summary>
		/// Only a Changed configuration event while connected forces a disconnect, which is logged
		/// as deviceModified. Other change types, or a device that is not connected, are ignored.
		/// </summary>
		protected override void OnConfigurationHasChangedEvent(object sender, ConfigurationHasChangedEventArgs e)
		{
			if (IsConnected && e.ChangesType == ConfigurationChangeTypeFlag.Changed)
				DisconnectCentral(LogType.deviceModified, Log.GetTypeDescription(LogType.deviceModified));
		}

		/// <summary>
		/// Uses the full descendant tree from GetCurrentPolon6000Elements, so grandchildren get the
		/// state too, not just direct children.
		/// </summary>
		protected override void SetAllChildren(bool condition)
		{
			foreach (AppObject ao in GetCurrentPolon6000Elements(this.Id))
			{
				ao.SetConnectedState(condition);
			}
		}

		/// <summary>
		/// Does nothing while a thread reference exists. Only Disconnect nulls it, so polling
		/// restarts only after a disconnect.
		/// </summary>
		public void StartAskingStates()
		{
			if (AskStateThread != null)
				return;

			canAskForState = true;

			AskStateThread = new Thread(AskingForStates);
			AskStateThread.IsBackground = true;
			AskStateThread.Name = "Polon6000-StateThread";
			//Start our worker's thread
			AskStateThread.Start();
		}

		/// <summary>
		/// Fixed map of 29 read slaves over Modbus units 1 to 18, each pairing a unit with a
		/// register type and slave type. Zones and the central have only state entries, and modules
		/// use unit 17 for state and unit 18 for damage. Any earlier list is cleared and replaced.
		/// </summary>
		private void BuildSlaveList()
		{
			SlaveList?.Clear();
			SlaveList = new List<Slave>();
			SlaveList.Add(new Slave("CentralSlave", Id, 1, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.Central));

			SlaveList.Add(new Slave("LineSlave", Id, 2, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.Lines));
			SlaveList.Add(new Slave("LineSlave", Id, 2, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.Lines));

			SlaveList.Add(new Slave("LinearElementSlave 1", Id, 3, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.LinearElements));
			SlaveList.Add(new Slave("LinearElementSlave 1", Id, 3, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.LinearElements));

			SlaveList.Add(new Slave("LinearElementSlave 101", Id, 4, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.LinearElements));
			SlaveList.Add(new Slave("LinearElementSlave 101", Id, 4, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.LinearElements));
			SlaveList.Add(new Slave("LinearElementSlave 201", Id, 5, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.LinearElements));
			SlaveList.Add(new Slave("LinearElementSlave 201", Id, 5, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.LinearElements));
			SlaveList.Add(new Slave("LinearElementSlave 301", Id, 6, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.LinearElements));
			SlaveList.Add(new Slave("LinearElementSlave 301", Id, 6, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.LinearElements));
			SlaveList.Add(new Slave("ZoneSlave 1", Id, 7, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.Zones));
			SlaveList.Add(new Slave("ZoneSlave 24751", Id, 8, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.Zones));
			SlaveList.Add(new Slave("ZoneSlave 49501", Id, 9, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.Zones));
			SlaveList.Add(new Slave("ZoneSlave 74251", Id, 10, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.Zones));
			SlaveList.Add(new Slave("OutputSlave 1", Id, 11, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.ControlOutputs));
			SlaveList.Add(new Slave("OutputSlave 1", Id, 11, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.ControlOutputs));
			SlaveList.Add(new Slave("OutputSlave 32001", Id, 12, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.ControlOutputs));
			SlaveList.Add(new Slave("OutputSlave 32001", Id, 12, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.ControlOutputs));
			SlaveList.Add(new Slave("InputSlave 1", Id, 13, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.InputControls));
			SlaveList.Add(new Slave("InputSlave 1", Id, 13, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.InputControls));
			SlaveList.Add(new Slave("InputSlave 32001", Id, 14, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.InputControls));
			SlaveList.Add(new Slave("InputSlave 32001", Id, 14, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.InputControls));
			SlaveList.Add(new Slave("OutputGroupSlave 1", Id, 15, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.GroupOutputControls));
			SlaveList.Add(new Slave("OutputGroupSlave 1", Id, 15, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.GroupOutputControls));
			SlaveList.Add(new Slave("OutputGroupSlave 32001", Id, 16, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.GroupOutputControls));
			SlaveList.Add(new Slave("OutputGroupSlave 32001", Id, 16, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.GroupOutputControls));
			SlaveList.Add(new Slave("ModuleSlave", Id, 17, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.Modules));
			SlaveList.Add(new Slave("ModuleSlave 0-15", Id, 18, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage, SlaveTypes.Modules));
		}

		[XmlIgnore]
		public List<Slave> SlaveList
		{
			get { return slaveList; }
			set { slaveList = value; }
		}

		#region Konstrukcja

		/// <summary>
		/// Depth-first walk through the AppObjects registry. Each child is added before its own
		/// descendants, so the list holds the whole subtree under the given id, in registry order.
		/// </summary>
		public List<AppObject> GetCurrentPolon6000Elements(long id)
		{
			List<AppObject> result = new List<AppObject>();
			foreach (AppObject ao in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(id))
			{
				result.Add(ao);
				List<AppObject> list = GetCurrentPolon6000Elements(ao.Id);
				if (list.Any())
				{
					result.AddRange(list);
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps only the elements that implement IPolon6000Element and are addressed to the given
		/// unit.
		/// </summary>
		public List<IPolon6000Element> GetPolon6000ElementsForSlaveId(List<AppObject> Polon6000Elements, UInt16 slaveUnit)
		{
			return Polon6000Elements.Where(ao => ao is IPolon6000Element && (ao as IPolon6000Element).SlaveUnitId == slaveUnit).Select(x => x as IPolon6000Element).ToList();
		}

		/// <summary>
		/// Rebuilds SlaveList and the elements snapshot, then gives each slave the register
		/// addresses it must poll. CreateRegistersLists then turns those addresses into the groups
		/// the polling loop reads.
		/// </summary>
		internal void BuildRegisterList()
		{
			BuildSlaveList();
			elements = GetCurrentPolon6000Elements(Id);
			if (SlaveList?.Count == 0)
			{
				SlaveList.Add(new Slave("CentralSlave", Id, 1, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state, SlaveTypes.Central));
			}
			if (SlaveList != null)
			{
				foreach (Slave currentSlave in SlaveList)
				{
					List<UInt16> regs = new List<UInt16>();

					var slaveUnitIdToSearch = currentSlave.SlaveUnitId;

					var Start = DateTime.Now;
					// Module damage entries live on unit 18, but the elements that own them are
					// configured with unit 17, so the search switches to 17.
					if (currentSlave.SlaveType == SlaveTypes.Modules && currentSlave.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage)
					{
						slaveUnitIdToSearch = 17;
					}

					var elementsForSlaveID = GetPolon6000ElementsForSlaveId(elements, slaveUnitIdToSearch);
					
					// The central slave always gets the fixed registers 0 to 8, whatever child
					// elements exist.
					if (currentSlave.SlaveUnitId == 1)
					{
						regs.AddRange(PossibleRegistersOnCentral);
					}
					else if (currentSlave.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state)
					{
						// Addresses are sorted before grouping. Elements on unit 7 with state
						// registers 5, 3 and 4 give the list 3, 4, 5.
						regs.AddRange(elementsForSlaveID.OrderBy(x => x.RegisterAddress).Select(x => x.RegisterAddress));
					}
					else  if (currentSlave.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage)
					{
						regs.AddRange(elementsForSlaveID.OrderBy(x => x.DamageRegisterAddress).Select(x => x.DamageRegisterAddress));
					}

					currentSlave.CreateRegistersLists(regs);
					var End = DateTime.Now;
					// Logs each slave's groups and how long building them took.
					LogsTools.AddLogToFile("Building Slave: " + slaveUnitIdToSearch + ", Register type: " + currentSlave.RegisterType + ", slave type: " + currentSlave.SlaveType + ", register group count: " + currentSlave.RegistersList.Count + ", Register group items " + string.Join(" | ", currentSlave.RegistersList) + (End - Start).TotalMilliseconds.ToString(" 0 [ms]").PadLeft(9, ' '), Name);

				}
			}
			LogsTools.AddLogToFile("Communication slaves structure built", Name);
		}
		#endregion

		#region Check device

		/// <summary>
		/// Wrapper around the master's read. An exception is logged twice, once to the device's own
		/// log, and is swallowed, so the caller sees a null response and whatever error code the
		/// master set. regType and slaveType are used only in the log lines.
		/// </summary>
		private ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, Torlaren.Integrations.Polon.Common.Polon6000RegisterType regType, SlaveTypes slaveType, ref IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode errorCode)
		{
			ushort[] response = null;
			try
			{
				response = master.ReadDataFromInputRegisters(slaveAddress, startAddress, numberOfPoints, ref errorCode);
			}
			catch (Exception ex)
			{
				LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 ReadInputRegisters ", ex);
				LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 ReadInputRegisters ", ex, Name);
			}
			if (errorCode != IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
			{
				LogsTools.AddLogToFile(string.Format("Read error Slave:{0} register:{1} count:{2} slave type:{3} register type:{4} error:{5}", slaveAddress, startAddress, numberOfPoints, slaveType, regType, errorCode.ToString()), Name);
			}
			else
			{
				LogsTools.AddLogToFile(string.Format("Read OK Slave:{0} register:{1} count:{2} slave type:{3} register type:{4} ReadData:[{5}]", slaveAddress, startAddress, numberOfPoints, slaveType, regType, String.Join(",", response)), Name);
			}
			return response;
		}

		/// <summary>
		/// Writes 1 or 0 as the state register value of each Polon6000Node that is a direct child
		/// of this panel, so the node mirrors whether the last central read succeeded.
		/// </summary>
		private void SetConnectionOnNode(bool val)
		{
			var nodes = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(Id).OfType<Polon6000Node>();
			if (nodes != null)
			{
				foreach (IPolon6000Element ao in nodes)
				{
					if (ao != null)
					{
						ao.SetDataOnElement(new int[1]
						{
							val.BoolToInt()
						}, Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state);
					}
				}
			}
		}

		/// <summary>
		/// Reads the central block from unit 1, starting at register 0: 4 registers, or 9 (0 to 8)
		/// when the permission probe succeeded. The values are fed to this object's
		/// SetDataOnElement, and the result is false if the read or that update fails. A NoError
		/// read with a null response still returns true without updating anything.
		/// </summary>
		private bool AskForCentralState(ref IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode code)
		{
			bool result = false;
			try
			{
				UInt16 startAdress = 0;//addres na którym zaczynamy czytać
				UInt16 numberOfPoints = 4;
				if (hasMobusPermission)
				{
					numberOfPoints = 9;
				}

				ushort[] response = ReadInputRegisters(1, startAdress, numberOfPoints, 0, SlaveTypes.Central, ref code);

				result = code == IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;

				if (result)
				{
					if (response != null)
					{
						var registerValues = new int[response.Length];
						for (var i = 0; i < response.Length; i++)
						{
							registerValues[i] = Convert.ToInt32(response[i]);
						}
						if (!SetDataOnElement(registerValues, 0))
						{
							result = false;
							SetConnectionOnNode(false);
						}
						else
						{
							result = true;
							SetConnectionOnNode(true);
						}
					}
				}
			}catch (Exception)
			{
				throw;
			}
			return result;
		}
		
		
		/// <summary>
		/// Polon6000Tools splits the raw value into descriptions. Each is pushed into the status
		/// cache, which raises TroubleChanged for added or removed troubles.
		/// </summary>
		public void UpdateDamageDescription(int val)
		{
			foreach (var el in Polon6000Tools.GetDamageDescription(this, val))
			{
				Polon6000StatusCache.Update(el);
			}
		}
		/// <summary>
		/// Runs only when the parsed alarm flag differs from the active alarm state and the kernel
		/// accepts the change. On a rising edge it also sets alarmProgram and logs each of bits 1
		/// to 4 newly set since the last snapshot. On a falling edge it logs each of those bits
		/// newly cleared. Example: last 0, actual 6 (bits 1 and 2) gives the first and second level
		/// fire alarm logs.
		/// </summary>
		private void SetCentralAlarm(CentralState state)
		{
			if (HasActive(State.alarm) != state.Alarm && SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarm, state.Alarm))
			{
				if (state.Alarm)
				{
					SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarmProgram, state.Alarm);
					if (actualCentraAlarmState.IsBitSet(1) && !lastCentralAlarmState.IsBitSet(1))
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.primaryFireAlarm, this, Name, Translation.dictionary.Instance["First level fire alarm"], DateTime.Now));
					}
					if (actualCentraAlarmState.IsBitSet(2) && !lastCentralAlarmState.IsBitSet(2))
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.secondaryFireAlarm, this, Name, Translation.dictionary.Instance["Second level fire alarm"], DateTime.Now));
					}
					if (actualCentraAlarmState.IsBitSet(3) && !lastCentralAlarmState.IsBitSet(3))
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.primaryFireAlarmOn, this, Name, Translation.dictionary.Instance["Preliminary fire alarm"], DateTime.Now, true));
					}
					if (actualCentraAlarmState.IsBitSet(4) && !lastCentralAlarmState.IsBitSet(4))
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.testAlarmOn, this, Name, Translation.dictionary.Instance["Test alarm"], DateTime.Now, true));
					}
				}
				else
				{
					if (!actualCentraAlarmState.IsBitSet(1) && lastCentralAlarmState.IsBitSet(1))
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.fireAlarmRestore, this, Name, Translation.dictionary.Instance["End of fire alarm"], DateTime.Now, true));
					}
					if (!actualCentraAlarmState.IsBitSet(2) && lastCentralAlarmState.IsBitSet(2))
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.secondaryFireAlarmRestore, this, Name, Translation.dictionary.Instance["Second level fire alarm restored"], DateTime.Now, true));
					}
					if (!actualCentraAlarmState.IsBitSet(3) && lastCentralAlarmState.IsBitSet(3))
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.primaryFireAlarmOff, this, Name, Translation.dictionary.Instance["Preliminary fire alarm restored"], DateTime.Now, true));
					}
					if (!actualCentraAlarmState.IsBitSet(4) && lastCentralAlarmState.IsBitSet(4))
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.testAlarmOff, this, Name, Translation.dictionary.Instance["End of test alarm"], DateTime.Now, true));
					}
				}
				// The snapshot moves only here, after a kernel-accepted change, so each on or off
				// edge is compared against the value from the previous edge.
				lastCentralAlarmState = actualCentraAlarmState;
			}
		}
		[XmlIgnore]
		private List<AppObject> elements { get; set; }
		/// <summary>
		/// First element in the snapshot whose state register and unit both match, or null.
		/// </summary>
		private Torlaren.Integrations.Polon.P6000.IPolon6000Element FindPolonElemByStateRegister(UInt16 reg, byte slave)
		{
			if (elements == null) return null;
			if (elements.Count == 0) return null;
			return elements.OfType<IPolon6000Element>().Where(x => x.RegisterAddress == reg && x.SlaveUnitId == slave).FirstOrDefault();
		}

		/// <summary>
		/// Finds the element by damage register and unit in the snapshot, then fetches the
		/// registered instance again by Id. The result is the registry's current object, or null if
		/// it is no longer registered or is not an IPolon6000Element.
		/// </summary>
		private Torlaren.Integrations.Polon.P6000.IPolon6000Element FindPolonElemByDamageRegister(UInt16 reg, byte slave)
		{
			if (elements == null) return null;
			if (elements.Count == 0) return null;
			var result = elements.OfType<IPolon6000Element>().Where(x => x.DamageRegisterAddress == reg && x.SlaveUnitId == slave).FirstOrDefault();
			if (result == null) return null;
			return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(result.Id) as IPolon6000Element;
		}
		
		/// <summary>
		/// Marks as disconnected every element mapped to the group's addresses StartAddress to
		/// StartAddress+RegistersNb-1. Start 10 with 3 registers covers 10, 11 and 12. It stops
		/// early once the master, the loop flag or the connection goes away.
		/// </summary>
		private void SetDisconnectedPolon6000Elements(ushort[] resp, SystemSlaveRegistersToRead Reg)
		{
			IPolon6000Element ip6e = null;
			for (int currentRegister = 0; currentRegister < Reg.RegistersNb; currentRegister++)
			{
				if (master == null || canAskForState == false || IsConnected == false)
					break;

				if (Reg.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state)
				{
					ip6e = FindPolonElemByStateRegister((UInt16)(currentRegister + Reg.StartAddress), (byte)Reg.SlaveUnitId);
				}
				else if (Reg.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage)
				{
					ip6e = FindPolonElemByDamageRegister((UInt16)(currentRegister + Reg.StartAddress), (byte)Reg.SlaveUnitId);
				}
				if (ip6e != null)
				{ 
					ip6e.SetConnectedState(false);
				}
			}
		}

		/// <summary>
		/// Hands resp[i] to the element at register StartAddress+i of the group, one value at a
		/// time. An element that rejects its value is marked disconnected. A null response leaves
		/// every element untouched.
		/// </summary>
		private void SetPolon6000ElementData(ushort[] resp, SystemSlaveRegistersToRead Reg)
		{
			IPolon6000Element ip6e = null;
			if (resp != null)
			{
				for (int currentRegister = 0; currentRegister < Reg.RegistersNb; currentRegister++)
				{
					if (master == null || canAskForState == false)
						break;

					if (Reg.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state)
					{
						ip6e = FindPolonElemByStateRegister((UInt16)(currentRegister + Reg.StartAddress), (byte)Reg.SlaveUnitId);
					}else if(Reg.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage)
					{
						ip6e = FindPolonElemByDamageRegister((UInt16)(currentRegister + Reg.StartAddress), (byte)Reg.SlaveUnitId);

					}
					if (ip6e != null)
					{
						bool result = ip6e.SetDataOnElement(new int[] {resp[currentRegister] }, Reg.RegisterType);
						if (Reg.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.state || Reg.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage)
						{
							if (!result)
							{
								ip6e.SetConnectedState(false);
								continue;
							}
						}
						ip6e = null;
					}
				}
			}
		}

		/// <summary>
		/// Reads the same addresses from the next unit up and joins each pair into a 32-bit value,
		/// second&lt;&lt;16 | first. First 0x0003 with second 0x0001 gives 0x00010003, which is
		/// 65539. A read error returns null, and a length mismatch returns an array left at all
		/// zeros.
		/// </summary>
		private int[] ReadAllModuleDamageRegister(ushort[] firstPart, SystemSlaveRegistersToRead s, ref IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode code)
		{
			int[] res = null;
			UInt16[] secondPart = ReadInputRegisters((byte)(s.SlaveUnitId + 1), s.StartAddress, s.RegistersNb, s.RegisterType, s.SlaveType, ref code);


			if (code != IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
				return res;
			else
			{
				res = new int[secondPart.Length];
				if (secondPart != null && secondPart.Length == firstPart.Length)
				{

					for (int i = 0; i < secondPart.Length; i++)
					{
						res[i] = (secondPart[i] << 16) | firstPart[i];
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Same as SetPolon6000ElementData, but for combined module damage words. The lookup is
		/// pinned to unit 17, the unit that module elements are configured with.
		/// </summary>
		private void SetDamageOnPolon6000Module(int[] resp, SystemSlaveRegistersToRead Reg)
		{
			IPolon6000Element ip6e = null;
			if (resp != null)
			{
				for (int currentRegister = 0; currentRegister < Reg.RegistersNb; currentRegister++)
				{
					if (master == null || canAskForState == false || IsConnected == false)
						break;

					if (Reg.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage)
					{
						ip6e = FindPolonElemByDamageRegister((UInt16)(currentRegister + Reg.StartAddress), 17);
					}
					if (ip6e != null)
					{
						var result = ip6e.SetDataOnElement(new int[] { resp[currentRegister] }, Reg.RegisterType);
						if ((Reg.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage) && !result)
						{
							ip6e.SetConnectedState(false);
							continue;
						}
						ip6e = null;
					}
				}
			}
		}
		#region DamageDescription
		/// <summary>
		/// Created on first access with the change handler attached once. Because of that, the
		/// null-conditional call in SetConnectedState still creates a cache if none exists yet.
		/// </summary>
		[XmlIgnore]
		private Essential.Integrations.Polon6000.Polon6000TroubleStatusCache Polon6000StatusCache
		{
			get
			{
				if (polon6000StatusCache == null)
				{
					polon6000StatusCache = new Essential.Integrations.Polon6000.Polon6000TroubleStatusCache();
					polon6000StatusCache.TroubleChanged += Polon6000StatusCache_TroubleChanged;
				}
				return polon6000StatusCache;
			}
		}



		
		/// <summary>
		/// Turns trouble cache changes into logs and state. An add that is not already active
		/// writes a damage log, sets the damage state if needed and records the trouble on the
		/// server. A remove logs the disappearance and unsets the trouble if it was active, and
		/// once no trouble is active the damage state is cleared.
		/// </summary>
		private void Polon6000StatusCache_TroubleChanged(object sender, TroubleChangedEventArgs e)
		{
			switch (e.action)
			{
				case TroubleAction.add:
					if (!troubleCahe.IsActiveTrouble(e.value))
					{
						var damage = new Damage(LogType.defectDevice, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now);
						if (damage != null)
							SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(damage);
						if (!HasActive(State.damage))
							SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, true);

						troubleCahe.setTroubleOnServer(e.value);
					}
					break;

				case TroubleAction.remove:
					if (troubleCahe.IsActive() && troubleCahe.IsActiveTrouble(e.value))
					{
						DeviceLog log = null;

						log = new DeviceLog(LogType.defectDeviceDisappear, this, Name, Translation.dictionary.Instance[e.value], DateTime.Now, true);

						if (log != null)
							SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);

						troubleCahe.unsetTroubleOnServer(e.value);
					}

					if (!troubleCahe.IsActive())
						if (HasActive(State.damage))
							SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, false);

					break;

				default:
					break;
			}
		}
        #endregion
        #region Asking state
        private static object dual = new object();
		/// <summary>
		/// Body of the polling thread. It makes sure SlaveList is built, then keeps cycling through
		/// every slave until canAskForState is cleared, with no delay between passes. Any
		/// exception, or a failed central read while connected, disconnects and ends the thread.
		/// </summary>
		private void AskingForStates()
		{
			LogsTools.AddLogToFile("AskingForStates - start ", Name);
			if (SlaveList == null)
			{
				BuildRegisterList();
			}
			if (SlaveList != null)
			{
				if (SlaveList.Count == 0)
				{
					BuildRegisterList();
				}
				while (canAskForState)
				{
					try
					{

						foreach (Slave slaveItem in SlaveList)
						{
							var StopWatch = new System.Diagnostics.Stopwatch();
							StopWatch.Start();

							if (canAskForState == false) break;

							IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode errorCode = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
							// The central entry only refreshes the central state. A failure while
							// still connected disconnects and leaves the pass; Disconnect has
							// already cleared the loop flag by then.
							if (slaveItem.SlaveUnitId == 1)
							{
								if (master == null || canAskForState == false)
									break;
							
								if (!AskForCentralState(ref errorCode))
								{
									if (IsConnected)
									{
										DisconnectCentral(LogType.conLost, null);
										break;
									}
									
								}
							}
							else
							{
								if (slaveItem.RegistersList != null && slaveItem.RegistersList.Any())
								{
									// Before every non-central slave the central block is read
									// again, which also acts as the liveness check. Only slaves
									// with at least one register group are polled.
									if (AskForCentralState(ref errorCode))
									{
										if (master == null || canAskForState == false || IsConnected == false)
											break;
										if (slaveItem.SlaveUnitId != 1)
										{
											foreach (SystemSlaveRegistersToRead item in slaveItem.RegistersList)
											{
												if (master == null || canAskForState == false || IsConnected == false)
													break;
												
												errorCode = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;

												// Each group is read separately, and the error code
												// is reset first because ReadInputRegisters only
												// reports through the ref value.
												var resp = ReadInputRegisters((byte)item.SlaveUnitId, item.StartAddress, item.RegistersNb, item.RegisterType, item.SlaveType, ref errorCode);
												if (errorCode == IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
												{
													// Module damage needs a second read from the next
													// unit to build 32-bit values. If that second read
													// fails, the group's elements are marked
													// disconnected instead.
													if (slaveItem.RegisterType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.damage && slaveItem.SlaveType == SlaveTypes.Modules)
													{
														var response = ReadAllModuleDamageRegister(resp, item, ref errorCode);
														if (errorCode == IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
														{
															SetDamageOnPolon6000Module(response, item);
														}else
														{
															SetDisconnectedPolon6000Elements(resp, item);
														}
													}
													else
													SetPolon6000ElementData(resp, item);
												}
												else
												{
													// A failed group read marks only that group's
													// elements as disconnected; polling of the other
													// groups continues.
													SetDisconnectedPolon6000Elements(resp, item);

												}
											}
										}
									}else if(IsConnected)
									{
										DisconnectCentral(LogType.conLost, null);
										break;
									}

								}
							}
							StopWatch.Stop();
						}
					}
					catch (NullReferenceException ex)
					{
						LogsTools.AddErrorToFileWithInnerExceptions("Polon 6000: AskingForStates" + ex.ToString(), ex, Name);
						LogsTools.AddErrorToFileWithInnerExceptions("Polon 6000: AskingForStates" + ex.ToString(), ex);
						if (IsConnected)
						{
							DisconnectCentral(LogType.conLost, null);
						}
						break;
					}
					catch (Exception ex)
					{
						LogsTools.AddErrorToFileWithInnerExceptions("Polon 6000: AskingForStates" + ex.ToString(), ex, Name);
						LogsTools.AddErrorToFileWithInnerExceptions("Polon 6000: AskingForStates" + ex.ToString(), ex);
						if (IsConnected)
						{
							DisconnectCentral(LogType.conLost, null);
						}
						break;
					}
				}
				LogsTools.AddLogToFile("> Worker - Stopped", Name);
				return;
			}
			else
			{
				DisconnectCentral(LogType.conLost, null);
			}
			LogsTools.AddLogToFile("SlaveList is null", Name);
		}
		#endregion
		#endregion Check device
		/// <summary>
		/// Recreated on demand if null, so callers never get a null list even when the field was
		/// not restored.
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public List<RegisterInputPairValue> InputRegisters
		{
			get
			{
				if (_inputRegisters == null)
				{
					_inputRegisters = new List<RegisterInputPairValue>();
				}
				return _inputRegisters;
			}
			set { _inputRegisters = value; }
		}

		/// <summary>
		/// Maps an order to the permission register kind it needs. Block and unblock map to
		/// blocking, test on and off to testing, erase to erasing, and everything else to
		/// committing.
		/// </summary>
		private ModbusOrderKinds getPermissionTypeOfCurrentOrderKind(OrderKind kind)
		{
			var type = ModbusOrderKinds.committing;
			switch (kind)
			{
				case OrderKind.blockElement:
				case OrderKind.unblockElement:
					type = ModbusOrderKinds.blocking;
					break;

				case OrderKind.testOn:
				case OrderKind.testOff:
					type = ModbusOrderKinds.testing;
					break;

				case OrderKind.commit:
					type = ModbusOrderKinds.committing;
					break;

				case OrderKind.erase:
					type = ModbusOrderKinds.erasing;
					break;
			}
			return type;
		}
		#region ustawianie rejestrów wejsciowych na sztywno
		/// <summary>
		/// Updates the cached value of one input register from a parsed central read and returns
		/// true only if the cache changed. Committing through ftp are stored with the permission
		/// flag set, and canCommit and canErase without it. centralAlarmState and centralState fall
		/// to the default branch and return false. Example: ftp cached as 0 with EnableFTP now
		/// true, so the entry is replaced with 1 and the method returns true.
		/// </summary>
		public bool SetRegistrerInputOnSystemSlave(RegisterInputData data, CentralState registerInformation)
		{
			var registerInputKind = ModbusOrderKinds.None;
			bool info = false;
			bool result = true;
			bool hasModbusPermission = false;
			switch (data.RegisterInputKind)
			{
				case ModbusOrderKinds.committing:
					registerInputKind = ModbusOrderKinds.committing;
					info = registerInformation.Committing;
					hasModbusPermission = true; break;

				case ModbusOrderKinds.erasing:
					registerInputKind = ModbusOrderKinds.erasing;
					info = registerInformation.Erasing;
					hasModbusPermission = true; break;

				case ModbusOrderKinds.blocking:
					registerInputKind = ModbusOrderKinds.blocking;
					info = registerInformation.Blocking;
					hasModbusPermission = true; break;

				case ModbusOrderKinds.testing:
					registerInputKind = ModbusOrderKinds.testing;
					info = registerInformation.Testing;
					hasModbusPermission = true; break;

				case ModbusOrderKinds.ftp:
					registerInputKind = ModbusOrderKinds.ftp;
					info = registerInformation.EnableFTP;
					hasModbusPermission = true; break;

				case ModbusOrderKinds.canCommit:
					registerInputKind = ModbusOrderKinds.canCommit;
					info = registerInformation.CanCommitAlarm;
					break;

				case ModbusOrderKinds.canErase:
					registerInputKind = ModbusOrderKinds.canErase;
					info = registerInformation.CanEraseAlarm;
					break;

				default:
					registerInputKind = ModbusOrderKinds.None;
					info = false;
					result = false;
					break;
			}
			if (registerInputKind == ModbusOrderKinds.None)
			{
				return false;
			}
			// The first value seen for a key is always added and counts as a change, so the first
			// read after a fresh cache triggers a broadcast for each kind.
			if (!InputRegisters.Any(x => x.Key == registerInputKind))
			{
				var element = new RegisterInputPairValue(registerInputKind, info.BoolToInt(), hasModbusPermission);
				_inputRegisters.Add(element);
				result = true;
                if (CurrentLicenseSetting.IsPolonControling)
                {
                    LogsTools.AddLog(element.LogString(), LogSectionType.m_strSystemShortName, LogsType.infoOnly);
                }
            }
			else
			{
				// Only an entry with the same key but a different value is replaced. The same
				// value returns false and nothing is broadcast.
				var element = InputRegisters.Where(x => x.Key == registerInputKind && x.Value != info.BoolToInt()).FirstOrDefault();
				if (element != null)
				{
					_inputRegisters.Remove(element);
					var newelement = new RegisterInputPairValue(registerInputKind, info.BoolToInt(), hasModbusPermission);
					_inputRegisters.Add(newelement);
					result = true;
					LogsTools.AddLogToFile("OLD element " + element, Name);
					LogsTools.AddLogToFile("NEW element " + newelement, Name);
					
				}
				else
				{
					result = false;
				}
			}

			return result;
		}
		/// <summary>
		/// Same cache update as SetRegistrerInputOnSystemSlave, but fed from
		/// RegisterInputInformation. It accepts only committing, erasing, blocking, testing and
		/// ftp, and any other kind returns false before the cache is touched.
		/// </summary>
		public bool SetRegistrerInput(RegisterInputData data, RegisterInputInformation registerInformation)
		{
			var registerInputKind = ModbusOrderKinds.centralState;
			bool info = false;
			bool result = true;
			bool hasModbusPermission = false;
			switch (data.RegisterInputKind)
			{
				case ModbusOrderKinds.committing:
					registerInputKind = ModbusOrderKinds.committing;
					info = registerInformation.Committing;
					hasModbusPermission = true; break;

				case ModbusOrderKinds.erasing:
					registerInputKind = ModbusOrderKinds.erasing;
					info = registerInformation.Erasing;
					hasModbusPermission = true; break;

				case ModbusOrderKinds.blocking:
					registerInputKind = ModbusOrderKinds.blocking;
					info = registerInformation.Blocking;
					hasModbusPermission = true; break;

				case ModbusOrderKinds.testing:
					registerInputKind = ModbusOrderKinds.testing;
					info = registerInformation.Testing;
					hasModbusPermission = true; break;

				case ModbusOrderKinds.ftp:
					registerInputKind = ModbusOrderKinds.ftp;
					info = registerInformation.EnableFTP;
					hasModbusPermission = true; break;

				default:
					registerInputKind = ModbusOrderKinds.centralAlarmState;
					info = false;
					result = false;
					hasModbusPermission = false;
					break;
			}
			if (!hasModbusPermission)
			{
				return false;
			}
			if (!InputRegisters.Any(x => x.Key == registerInputKind))
			{
				var element = new RegisterInputPairValue(registerInputKind, info.BoolToInt(), hasModbusPermission);
				_inputRegisters.Add(element);
				result = true;
				LogsTools.AddLogToFile("Add new element " + element, Name);
			}
			else
			{
				var element = InputRegisters.Where(x => x.Key == registerInputKind && x.Value != info.BoolToInt()).FirstOrDefault();
				if (element != null)
				{
					_inputRegisters.Remove(element);
					var newelement = new RegisterInputPairValue(registerInputKind, info.BoolToInt(), hasModbusPermission);
					_inputRegisters.Add(newelement);
					result = true;
					LogsTools.AddLogToFile("OLD element " + element, Name);
					LogsTools.AddLogToFile("NEW element " + newelement, Name);
				}
				else
				{
					result = false;
				}
			}

			return result;
		}
		#endregion

		#region PropertiesLists

		#region Ikony i opisy
		/// <summary>
		/// Log types this panel can produce, added to the base set: configuration, defect, the fire
		/// and test alarm levels and their restores, and device modification.
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				var res = new List<LogType>
				{
					LogType.ConfigurationChange,
					LogType.defectDevice,
					LogType.defectDeviceDisappear,
           
					LogType.primaryFireAlarm,
					LogType.fireAlarmRestore,
					LogType.testAlarmOn,
					LogType.testAlarmOff,

					LogType.primaryFireAlarmOn,
					LogType.primaryFireAlarmOff,

					LogType.secondaryFireAlarm,
					LogType.secondaryFireAlarmRestore,

					LogType.deviceModified,
					
				};
				res.AddRange(base.PossibleLogTypes);
				return res;
			}
		}

		/// <summary>
		/// Looked up by name, so renaming IP, Port or CRC makes GetProperty return null for that
		/// entry.
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public PropertyInfo[] LogProperties
		{
			get
			{
				List<PropertyInfo> info = new List<PropertyInfo>
				{
					typeof(Polon6000).GetProperty("IP"),
					typeof(Polon6000).GetProperty("Port"),
					typeof(Polon6000).GetProperty("CRC"),

				};
				return info.ToArray();
			}
		}

		/// <summary>
		/// Adds damage and alarm to the base states, the two states that SetDataOnElement and
		/// SetCentralAlarm drive.
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				var res = new List<State>
				{
					State.damage,
					State.alarm,
					
				};
				res.AddRange(base.PossibleStates);
				return res;
			}
		}

		/// <summary>
		/// Offers commit and erase only when the licence allows panel control. Otherwise the list
		/// is empty, and base orders are not added in either case.
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public override IEnumerable<Order> PossibleOrders
		{
			get
			{
				var res = new List<Order>();
				if (CurrentLicenseSetting.IsPolonControling)
					res = new List<Order>
					{
						new Order(OrderKind.commit),
						new Order(OrderKind.erase),
					};
				return res;
			}
		}

		/// <summary>
		/// Central registers 0 to 8, the same nine registers as the wide central read.
		/// BuildRegisterList gives all of them to unit 1.
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		internal List<UInt16> PossibleRegistersOnCentral
		{
			get
			{
				var res = new List<UInt16>
				{
					0,
					1,
					2,
					3,
					4,
					5,
					6,
					7,
					8,
				};
					
				return res;
			}
		}

		/// <summary>
		/// Central input registers with their addresses on this panel's unit: 0 and 1 for the alarm
		/// and central state, 4 to 8 for the permission flags. SetDataOnElement walks this list
		/// after every central read when permissions are available.
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public IEnumerable<RegisterInputData> PossibleRegisterInputs
		{
			get
			{
				var res = new List<RegisterInputData>
				{
					new RegisterInputData(this.SlaveUnitId, 0, ModbusOrderKinds.centralAlarmState),
					new RegisterInputData(this.SlaveUnitId, 1, ModbusOrderKinds.centralState),
					new RegisterInputData(this.SlaveUnitId, 4, ModbusOrderKinds.committing),
					new RegisterInputData(this.SlaveUnitId, 5, ModbusOrderKinds.erasing),
					new RegisterInputData(this.SlaveUnitId, 6, ModbusOrderKinds.blocking),
					new RegisterInputData(this.SlaveUnitId, 7, ModbusOrderKinds.testing),
					new RegisterInputData(this.SlaveUnitId, 8, ModbusOrderKinds.ftp)

			};
				return res;
			}
		}
		/// <summary>
		/// Always an empty list.
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public virtual List<DamageDescription> PossibleFaultDescriptions
		{
			get
			{
				var res = new List<DamageDescription>(new List<DamageDescription>());
				
				return res;
			}
		}

		#endregion

		#endregion PropertiesLists
		
		#region Commands
		/// <summary>
		/// Runs commit and erase only under the panel control licence. Every other order kind, and
		/// every order without the licence, is ignored silently.
		/// </summary>
		internal override void DoCommand(Order order)
		{
			if (CurrentLicenseSetting.IsPolonControling)
				switch (order.Kind)
				{
					case OrderKind.commit:	
						Commit();
						break;

					case OrderKind.erase:
						Erase();
						break;

					default:
						break;
				}
		}

		/// <summary>
		/// Writes coil 1 on unit 1. With no master it does nothing, and a Modbus error is only
		/// logged, not reported to the caller.
		/// </summary>
		public void Erase()
		{
			if (master != null)
			{
				IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode errorMessage = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
				master.WriteSingleCoil(1, 1, true, ref errorMessage);
				if (errorMessage != IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
				{
					LogsTools.AddLogToFile(string.Format("Write Coil Erase error Slave:{0} register:{1} value:{2} error:{3}", 1, 1, true, errorMessage), Name);
				}
				else
				{
					LogsTools.AddLogToFile(string.Format("Write Coil Erase Slave:{0} register:{1} value:{2} ", 1, 1, true), Name);
				}
			}
		}

		/// <summary>
		/// Lists the FTP directory with a 10 second timeout and takes the first entry whose
		/// extension is exactly ".pc6". The result starts with HasError true, so when no such file
		/// exists it stays in error with a null Error, and callers report that as an unknown error.
		/// </summary>
		private FTPElement GetFileFromFTP(string uri, Polon6000FTPClient client, NetworkCredential credential)
		{
			var rootElement = new FTPElement(new Uri(uri));
			rootElement.HasError = true;
			var listOfFtpElementResult = client.GetFileList(new Uri(uri), credential, 10000);
			if (!listOfFtpElementResult.HasError)
			{
				if (listOfFtpElementResult.Data is List<FTPElement>)
				{
					var dataList = listOfFtpElementResult.Data as List<FTPElement>;
					if (dataList is List<FTPElement>)
					{
						var ftpElement = dataList.Where(x => Path.GetExtension(x.Name) == ".pc6").FirstOrDefault();
						if (ftpElement != null)
						{
							rootElement.Details = ftpElement.Details;
							rootElement.Error = ftpElement.Error;
							rootElement.FullDataString = ftpElement.FullDataString;
							rootElement.HasError = ftpElement.HasError;
							rootElement.IsFile = ftpElement.IsFile;
							rootElement.Method = ftpElement.Method;
							rootElement.Name = ftpElement.Name;
							rootElement.RootUri = ftpElement.RootUri;
							rootElement.Stream = ftpElement.Stream;
						}
					}else
					{
						rootElement.HasError = true;
						rootElement.Error = new Exception(Translation.dictionary.Instance["UnknownError"]);
					}
				}
				else
				{
					rootElement.HasError = true;
					rootElement.Error = new Exception(Translation.dictionary.Instance["UnknownError"]);
				}
			}
			else
			{
				rootElement.HasError = true;
				rootElement.Error = new Exception(listOfFtpElementResult.ErrorMessage);
			}
			return rootElement;
		}
		/// <summary>
		/// Checks that the cached ftp register has permission and holds 1, then writes coil 2 on
		/// unit 1. After that it finds the .pc6 file and reads its modification time to build a
		/// confirmation question. Nothing is downloaded; every failure comes back in the packet
		/// instead of being thrown.
		/// </summary>
		public FTPInfoPolon6000Packet AskForConfiguration()
		{
			FTPInfoPolon6000Packet packet = new FTPInfoPolon6000Packet();
			packet.HasError = true;
			var requestFtpAddress = InputRegisters.Where(x=>x.Key == ModbusOrderKinds.ftp && x.isModbusPermission).FirstOrDefault();
			if (requestFtpAddress != null)
			{
				if (requestFtpAddress.Value != 1)
				{
					packet.HasError = true;
					packet.ErrorMessage = Translation.dictionary.Instance["ModbusCommunicationError"];
				}
				else
				{
					if (master == null)
					{
						packet.HasError = true;
						packet.ErrorMessage = Translation.dictionary.Instance["Modbus is not initialized"];
						return packet;
					}
					IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode errorMessage = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
					// The coil write comes before the FTP access, and any Modbus error stops the
					// method before FTP is touched.
					master.WriteSingleCoil(1, 2, true, ref errorMessage);
					if (errorMessage != IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
					{
						LogsTools.AddLogToFile(string.Format("Write Coil AskForConfiguration error Slave:{0} register:{1} value:{2} error:{3}", 1, 2, true, errorMessage), Name);
					}
					else
					{
						LogsTools.AddLogToFile(string.Format("Write Coil AskForConfiguration Slave:{0} register:{1} value:{2} ", 1, 2, true), Name);
					}
					if (errorMessage == IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
					{
						// The FTP location is derived only from the panel IP, with fixed
						// credentials and the cfg directory.
						var uri = "ftp://" + IP + "//cfg//";
						var credential = new NetworkCredential("download", "cfg");
						var ftpClient = new Polon6000FTPClient();
						var result = GetFileFromFTP(uri, ftpClient, credential);


						if (!result.HasError)
						{
							var pathToFile = new Uri(result.RootUri.AbsoluteUri + result.Name);
							var lastModifyDate = ftpClient.GetFileDateTime(pathToFile, credential, 10000);
							if (!lastModifyDate.HasError)
							{
								var modifyDate = (DateTime)lastModifyDate.Data;
								// Formats the timestamp for the confirmation text as
								// year:month:day hour:minute:second.
								var modifiedDate = modifyDate.ToString("yyyy:MM:dd HH:mm:ss");
								var modifiedDateConfirmationText = Translation.dictionary.Instance["Configuration file was found"] + ". " + Translation.dictionary.Instance["Filename"] + ": " + result.Name + " " + Translation.dictionary.Instance["LastModifiedDate"] + ": " + modifiedDate;
								packet.Text = modifiedDateConfirmationText + Environment.NewLine + Translation.dictionary.Instance["Are you sure you want to continue?"];
								packet.HasError = false;
							}
							else
							{
								packet.HasError = true;
								packet.ErrorMessage = lastModifyDate.ErrorMessage;
							}
						}
						else
						{
							packet.HasError = true;
							if (result.Error != null)
							{
								packet.ErrorMessage = result.Error.Message;
							}else
							{
								packet.ErrorMessage = Translation.dictionary.Instance["Unknown Error"];
							}
						}
					}
					else
					{
						packet.HasError = true;
						packet.ErrorMessage = Translation.dictionary.Instance["ModbusCommunicationError"];
					}
				}
			}
			else
			{
				packet.HasError = true;
				packet.ErrorMessage = Translation.dictionary.Instance["ModbusCommunicationError"];
			}
			return packet;
		}
		/// <summary>
		/// Same gate and coil write as AskForConfiguration, then downloads the .pc6 file with a 10
		/// second timeout. The file goes into a new folder named after the panel and the local
		/// time, under Polon6000Configuration in the application base directory. The saved path and
		/// any error are returned in the packet.
		/// </summary>
		public FTPDownloadFilePolon6000ConfigurationPacket DownloadConfigurationFromFtp()
		{
			FTPDownloadFilePolon6000ConfigurationPacket packet = new FTPDownloadFilePolon6000ConfigurationPacket();
			packet.HasError = true;
			var requestFtpAddress = InputRegisters.Where(x => x.Key == ModbusOrderKinds.ftp && x.isModbusPermission).FirstOrDefault();
			if (requestFtpAddress != null)
			{
				if (requestFtpAddress.Value == 1)
				{
					if (master == null)
					{
						packet.HasError = true;
						packet.ErrorMessage = Translation.dictionary.Instance["Modbus is not initialized"];
						return packet;
					}
					IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode errorMessage = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
					master.WriteSingleCoil(1, 2, true, ref errorMessage);
					if (errorMessage != IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
					{
						LogsTools.AddLogToFile(string.Format("Write Coil DownloadConfiguration error Slave:{0} register:{1} value:{2} error:{3}", 1, 2, true, errorMessage), Name);
					}
					else
					{
						LogsTools.AddLogToFile(string.Format("Write Coil DownloadConfiguration Slave:{0} register:{1} value:{2} ", 1, 2, true), Name);
					}
					if (errorMessage == IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
					{
						var uri = "ftp://" + IP + "//cfg//";
						var credential = new NetworkCredential("download", "cfg");
						var ftpClient = new Polon6000FTPClient();
						var result = GetFileFromFTP(uri, ftpClient, credential);


						if (!result.HasError)
						{
							var pathToFile = new Uri(result.RootUri.AbsoluteUri + result.Name);
							var currentDirectory = AppDomain.CurrentDomain.BaseDirectory + "\\Polon6000Configuration";
							if (!Directory.Exists(currentDirectory))
							{
								Directory.CreateDirectory(currentDirectory);
							}
							var datetime = DateTime.Now;
							// The time comes first in the folder name (HHmmss_ddMMyyyy), so two
							// downloads within the same second share a folder.
							string datetimeToString = String.Format("{0:HHmmss_ddMMyyyy}", datetime);
							var directoryToSaveConfigurationFile = currentDirectory + "\\" + Name + " - " + datetimeToString;
							if (!Directory.Exists(directoryToSaveConfigurationFile))
							{
								Directory.CreateDirectory(directoryToSaveConfigurationFile);
							}
							var downloadResult = ftpClient.DownloadFile(pathToFile, credential, directoryToSaveConfigurationFile + "\\" + result.Name, 10000);
							if (!downloadResult.HasError)
							{
								if (downloadResult.Data != null)
								{
									// If Data is not an FTPResultInfo, the packet keeps its
									// initial HasError true without any message.
									if (downloadResult.Data is FTPResultInfo)
									{
										packet.DownloadFilePath = (downloadResult.Data as FTPResultInfo).ElementPath;
										packet.HasError = (downloadResult.Data as FTPResultInfo).HasError;
										if (packet.HasError)
										{
											if ((downloadResult.Data as FTPResultInfo).Error != null)
											{
												packet.ErrorMessage = (downloadResult.Data as FTPResultInfo).Error.Message;
											}
											else
											{
												packet.ErrorMessage = Translation.dictionary.Instance["Unknown Error"];
											}
										}
									}
								}
								else
								{
									packet.HasError = true;
									packet.ErrorMessage = Translation.dictionary.Instance["Unknown Error"];
								}
							}
							else
							{
								packet.HasError = true;
								packet.ErrorMessage = downloadResult.ErrorMessage;
							}
						}
						else
						{
							packet.HasError = true;
							if (result.Error != null)
							{
								packet.ErrorMessage = result.Error.Message;
							}else
							{
								packet.ErrorMessage = Translation.dictionary.Instance["Unknown Error"];
							}
						}
					}
					else
					{
						packet.HasError = true;
						packet.ErrorMessage = Translation.dictionary.Instance["ModbusCommunicationError"];
					}
				}
				else
				{
					packet.HasError = true;
					packet.ErrorMessage = Translation.dictionary.Instance["ModbusCommunicationError"];
				}
			}
			else
			{
				packet.HasError = true;
				packet.ErrorMessage = Translation.dictionary.Instance["ModbusCommunicationError"];
			}
			return packet;
		}
		/// <summary>
		/// Writes coil 0 on unit 1 to acknowledge alarms. With no master it does nothing, and
		/// errors are only logged.
		/// </summary>
		public void Commit()
		{
			if (master != null)
			{
				IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode errorMessage = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
				master.WriteSingleCoil(1, 0, true, ref errorMessage);
				if (errorMessage != IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
				{
					LogsTools.AddLogToFile(string.Format("Write Coil Commit error Slave:{0} register:{1} value:{2} error:{3}", 1, 0, true, errorMessage), Name);
				}
				else
				{
					LogsTools.AddLogToFile(string.Format("Write Coil Commit  Slave:{0} register:{1} value:{2} ", 1, 0, true), Name);
				}
			}
		}

		/// <summary>
		/// Block, Unblock, TestOn and TestOff write a holding register at a unit and address chosen
		/// by the caller, each using its own constant from ModbusMaster, and they log the outcome
		/// only.
		/// </summary>
		public void Block(byte slaveAdress, UInt16 startAdress)
		{
			IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode errorMessage = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
			master.WriteSingleRegister(slaveAdress, startAdress, IntegrationsCommunication.ModbusMaster.BlockVal, ref errorMessage);
			if (errorMessage != IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
			{
				LogsTools.AddLogToFile(string.Format("Write Coil block error Slave:{0} register:{1} value:{2} error:{3}", slaveAdress, startAdress, true, errorMessage), Name);
			}
			else
			{
				LogsTools.AddLogToFile(string.Format("Write Coil block Slave:{0} register:{1} value:{2} ", slaveAdress, startAdress, true), Name);
			}
		}

		public void Unblock(byte slaveAdress, UInt16 startAdress)
		{
			IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode errorMessage = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
			master.WriteSingleRegister(slaveAdress, startAdress, IntegrationsCommunication.ModbusMaster.UnblockVal, ref errorMessage);
			if (errorMessage != IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
			{
				LogsTools.AddLogToFile(string.Format("Write Coil unblock error Slave:{0} register:{1} value:{2} error:{3}", slaveAdress, startAdress, true, errorMessage), Name);
			}
			else
			{
				LogsTools.AddLogToFile(string.Format("Write Coil unblock Slave:{0} register:{1} value:{2} ", slaveAdress, startAdress, true), Name);
			}
		}

		public void TestOn(byte slaveAdress, UInt16 startAdress)
		{
			IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode errorMessage = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
			master.WriteSingleRegister(slaveAdress, startAdress, IntegrationsCommunication.ModbusMaster.TestOn, ref errorMessage);
			if (errorMessage != IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
			{
				LogsTools.AddLogToFile(string.Format("Write Coil testOn error Slave:{0} register:{1} value:{2} error:{3}", slaveAdress, startAdress, true, errorMessage), Name);
			}
			else
			{
				LogsTools.AddLogToFile(string.Format("Write Coil testOn Slave:{0} register:{1} value:{2} ", slaveAdress, startAdress, true), Name);
			}
		}

		public void TestOff(byte slaveAdress, UInt16 startAdress)
		{
			IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode errorMessage = IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError;
			master.WriteSingleRegister(slaveAdress, startAdress, IntegrationsCommunication.ModbusMaster.TestOff, ref errorMessage);
			if (errorMessage != IntegrationsCommunication.Modbus.CommunicationModbusExceptionCode.NoError)
			{
				LogsTools.AddLogToFile(string.Format("Write Coil testOff error Slave:{0} register:{1} value:{2} error:{3}", slaveAdress, startAdress, true, errorMessage), Name);
			}
			else
			{
				LogsTools.AddLogToFile(string.Format("Write Coil testOff Slave:{0} register:{1} value:{2} ", slaveAdress, startAdress, true), Name);
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Built on first access by Polon6000Tools for this panel. The trouble handler uses it to
		/// decide which troubles are already active on the server.
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public BaseTroubleCache troubleCahe
		{
			get
			{
				if (_troubleCahe == null)
				{
					_troubleCahe = Polon6000Tools.GenerateTroubleCache(this);
				}
				return _troubleCahe;
			}
		}
		#region Polon

		/// <summary>
		/// Created on demand with state 0, as BlockStates is, so readers never see null.
		/// </summary>
		[XmlIgnore]
		[IgnorePropertyOnComparasion]
		public ElementTestState TestStates
		{
			get
			{
				if (_testStates == null)
					_testStates = new ElementTestState(0);
				return _testStates;
			}
			set
			{
				_testStates = value;
			}
		}
		[IgnorePropertyOnComparasion]
		[XmlIgnore]
		public ElementBlockState BlockStates
		{
			get
			{
				if (_blockStates == null)
					_blockStates = new ElementBlockState(0);
				return _blockStates;
			}
			set
			{
				_blockStates = value;
			}
		}
		#endregion
		#region State

		/// <summary>
		/// On disconnect it clears both trouble caches and the element snapshot before setting the
		/// kernel state, so stale troubles do not remain and register lookups return null until
		/// BuildRegisterList runs on the next connect.
		/// </summary>
		public override bool SetConnectedState(bool value)
		{
			if (!value)
			{
				troubleCahe?.clearOnServer();
				Polon6000StatusCache?.clear();
				elements?.Clear();
			}

			return SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, value);
		}
		#endregion
		#region Ustawianie stanów urządzenia i jego dzieci
		
		/// <summary>
		/// Applies one central read, in which data[0] is register 0 and data[1] the damage word. It
		/// updates the alarm snapshot, the commit and erase flags, the alarm and damage states, the
		/// damage descriptions and, with permissions, the cached input registers. It returns false
		/// only when an exception is thrown, for example when data has fewer than two values, and
		/// AskForCentralState then reports a failed read.
		/// </summary>
		public bool SetDataOnElement(int[] data, Polon6000RegisterType regType)
        {
            bool result = false;
            try
            {
				var centerState = new CentralState(data);
				
                if (centerState.ElementExist)
                {
					if (centerState.Alarm)
					{
						// Both branches store register 0 unchanged, so SetCentralAlarm always
						// compares bits against the raw value of this read.
						actualCentraAlarmState = (UInt16)data[0];
						
					}
					else
					{
						actualCentraAlarmState = (UInt16)data[0];
					}
					if (centerState.AlarmCentralState)
					{
						// Bit 0 of register 0 picks the allowed action: clear means alarms can be
						// committed, set means they can be erased. Value 3 sets bit 0, so
						// CanEraseAlarm is true and CanCommitAlarm false.
						int centralInt = data[0];
						centerState.CanCommitAlarm = !IntExtensions.IsBitSet(centralInt, 0);
						centerState.CanEraseAlarm = IntExtensions.IsBitSet(centralInt, 0);
						CanCommitAlarm = !IntExtensions.IsBitSet(centralInt, 0);
						CanEraseAlarm = IntExtensions.IsBitSet(centralInt, 0);
					}else
					{
						CanCommitAlarm = false;
						CanEraseAlarm = false;
					}
					SetCentralAlarm(centerState);
                    if (HasActive(State.damage) != centerState.Damage)
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, centerState.Damage);

                    // Register 1 carries the damage bits that feed the trouble cache on every
                    // read, even when the damage state did not change.
                    UpdateDamageDescription(data[1]);

					
					if (this.hasMobusPermission)
					{
						// Each input register whose cached value changed causes the whole panel
						// object to be sent to every client connection as a rowReg message.
						foreach (var item in PossibleRegisterInputs)
						{
							if (SetRegistrerInputOnSystemSlave(item, centerState))
							{
								SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Connections.SendToAll(Utilities.Communication.MessageType.rowReg, this);
							}
						}
					}
                }
                result = true;
            }
            catch (Exception ex)
            {
                // regType only chooses whether the state or the damage register address goes into
                // the error text; either way the exception is logged twice and false is returned.
                if (regType == Polon6000RegisterType.state)
                {
					
					LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress + " slaveUnit:" + this.SlaveUnitId, ex, Name);
					LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress + " slaveUnit:" + this.SlaveUnitId, ex);
				}
					if (regType == Polon6000RegisterType.damage)
				{

					LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress + " slaveUnit:" + this.SlaveUnitId, ex, Name);
					LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress + " slaveUnit:" + this.SlaveUnitId, ex);
				}
            }

            return result;
        }
        #endregion
    }
    #endregion
}
