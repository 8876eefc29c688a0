/*
 * Polls one slave unit over Modbus and mirrors its input registers onto the application objects
 * that carry its unit id. CreateRegistersLists must run first: it groups the elements' state and
 * damage register addresses into contiguous ranges. ReadRegistersAndUpdateAppObjects then reads a
 * one-register central alarm word and, for each range index, reads the state block and the damage
 * block at the same index, decoding each state register into kernel states and device logs. A
 * state is written and logged only when its value flips, and the alarm word is compared with the
 * previous poll so that alarm levels are logged once, when they rise. On a transmission error the
 * elements of the failed range are marked disconnected, and one communication log is written per
 * state or damage range until a later read of that range succeeds.
 */
using Seldelor.Utilities;
using IntegrationsCommunication;
using Logs.Enum;
using Calsavex.NIS.Common.DeviceTrouble;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using Utilities.Communication;
using Utilities.ExtensionMethods;
using Utilities.Tools.Logs;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
	using Modbus = IntegrationsCommunication.Modbus;

	/// <summary>
	/// A serializable system element for one slave unit; the polling state below is marked
	/// NonSerialized, so it is not carried by serialization and is rebuilt at run time.
	/// </summary>
	[Serializable]
	public class Slave6000 : SystemElem, INotLicensed
	{
		/// <summary>
		/// Selects which app objects belong to this slave: those whose
		/// IPolon6000Element.SlaveUnitId matches this value.
		/// </summary>
		public byte SlaveUnitId { get; set; }
		/// <summary>
		/// Alarm word from the previous poll; SetPolon6000Alarms compares bits against it so each
		/// alarm level is logged on its rising edge only.
		/// </summary>
		[NonSerialized] private ushort lastCentralAlarmState;
		/// <summary>
		/// Alarm word read in the current poll; it is copied into lastCentralAlarmState at the end
		/// of each poll, including when the poll throws.
		/// </summary>
		[NonSerialized] private ushort actualCentraAlarmState;
		/// <summary>
		/// Range for the alarm word; CreateRegistersAlarm sets it to address 0, one register.
		/// </summary>
		[NonSerialized] private RegistersToRead inputAlarmRegister = new RegistersToRead();
		/// <summary>
		/// Contiguous ranges of element state registers, built by CreateRegistersList; index i
		/// pairs with index i of inputDamageRegistersList.
		/// </summary>
		[NonSerialized] private List<RegistersToRead> inputRegistersList = new List<RegistersToRead>();
		[NonSerialized] private List<RegistersToRead> inputDamageRegistersList = new List<RegistersToRead>();
		/// <summary>
		/// Buffers from the latest ReadRegisters call; register j of each block belongs to
		/// StartAddress + j of the current range.
		/// </summary>
		[NonSerialized] private ushort[] stateRegisters;
		[NonSerialized] private ushort[] damageRegisters;
		/// <summary>
		/// Second damage block: for unit 17 it is read from unit id 19; otherwise it is a
		/// zero-filled array, so its bits never select a fault description.
		/// </summary>
		[NonSerialized] private ushort[] damageRegistersExpander;
		[NonSerialized] private Modbus.CommunicationModbusExceptionCode alarmErrorCodeState;
		/// <summary>
		/// Holds the error codes of the latest reads; accessed through the lazily created TError
		/// property.
		/// </summary>
		[NonSerialized] private TransError tError;
		/// <summary>
		/// Master supplied on each poll; stored so that the private read helpers can use it.
		/// </summary>
		[NonSerialized] private IntegrationsCommunication.ModbusMaster master;

		public Slave6000() { }
		public Slave6000(string name, long parentId, byte slaveUnitId) : base(name, parentId)
		{
			SlaveUnitId = slaveUnitId;
		}
		/// <summary>
		/// Sets the connected state on this element and on every child of the same parent that has
		/// this slave's unit id; the parent itself is not included.
		/// </summary>
		public void SetConnectedStateInSlaveGroup(bool state)
		{
			SetConnectedState(state);
			foreach (AppObject ao in AllSlaveChildren)
				ao.SetConnectedState(state);
		}

		/// <summary>
		/// Lazily filtered children of ParentId with a matching unit id; it is re-evaluated on each
		/// enumeration.
		/// </summary>
		private IEnumerable<AppObject> AllSlaveChildren
		{
			get
			{
				return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(ParentId)
					.Where(d => d is IPolon6000Element && (d as IPolon6000Element).SlaveUnitId == SlaveUnitId);
			}
		}

		/// <summary>
		/// Creates the error holder on first access, so callers never see null.
		/// </summary>
		private TransError TError
		{
			get 
			{ 
				if (tError == null){ tError = new TransError();}
				return tError; 
			}
			set { tError = value; }
		}

		/// <summary>
		/// One polling cycle: read the alarm word, then read each range and update its elements.
		/// Any exception ends the cycle early; the remaining ranges wait for the next poll. A null
		/// master makes the call do nothing.
		/// </summary>
		public void ReadRegistersAndUpdateAppObjects(IntegrationsCommunication.ModbusMaster Master)
		{
			if (Master == null)
				return;
			master = Master;
			try
			{				
				// If the read returns no data, FirstOrDefault yields 0, which reads as no alarm
				// bits set.
				actualCentraAlarmState = GetSystemPolonAlarmState();
				// A failed alarm read is only logged; the range reads below still run.
				if (alarmErrorCodeState == Modbus.CommunicationModbusExceptionCode.othertError || alarmErrorCodeState == Modbus.CommunicationModbusExceptionCode.isConnectedError) 
				{ 
					UpdateCentralStates_OnTransmisionError(inputAlarmRegister, alarmErrorCodeState); 
				}

				// Fetched once per cycle and reused for every range, so all lookups in this poll
				// use the same element set.
				var polon6000ElementsForSlaveId = GetPolon6000ElementsForSlaveId();
				for (int i = 0; i < inputRegistersList.Count; i++)
				{					
					// Fills stateRegisters, damageRegisters and damageRegistersExpander and
					// records their error codes in TError.
					ReadRegisters(i);
					// Elements are updated only when all three error codes are fineResponse. An
					// error that is neither isConnectedError nor othertError leaves the range
					// untouched for this cycle.
					if (TError.NoError)
					{
						UpdateObjectsFromRegisters(i, polon6000ElementsForSlaveId);
					}
					else if (TError.someImportantError)
					{
						// Elements are marked disconnected only while this slave itself is
						// connected.
						if (IsConnected)
						{
							UpdateObjectsStates_OnTransmisionError(inputRegistersList, i, TError.StateError, polon6000ElementsForSlaveId);
							UpdateObjectsStates_OnTransmisionError(inputDamageRegistersList, i, TError.damageError, polon6000ElementsForSlaveId);
						}
					}
				}
				// Advanced here and in the catch, so a rising alarm bit is not logged again on the
				// next poll.
				lastCentralAlarmState = actualCentraAlarmState;
			}
			catch (Exception ex) 
			{
				Utilities.LogsTools.AddLogToFile( Name + " ReadMultipleInputRegisters: " + ex.Message);
				lastCentralAlarmState = actualCentraAlarmState;
			}
			
		}

		/// <summary>
		/// Reads from unit id 1 rather than SlaveUnitId; the error code lands in
		/// alarmErrorCodeState for the check in the caller.
		/// </summary>
		private ushort GetSystemPolonAlarmState()
		{
			return master
				.ReadDataFromInputRegisters(1, inputAlarmRegister.StartAddress, inputAlarmRegister.RegistersNb, ref alarmErrorCodeState)
				.FirstOrDefault();
		}

		/// <summary>
		/// Reads the state range at index and the damage range at the same index. The two lists are
		/// built separately and are paired only by position.
		/// </summary>
		private void ReadRegisters(int index)
		{
			try
			{
				stateRegisters = master.ReadDataFromInputRegisters(SlaveUnitId, inputRegistersList[index].StartAddress, inputRegistersList[index].RegistersNb, ref TError.StateError);
				
				// Unit 17 reads its damage data from units 18 and 19; every other unit reads one
				// damage block from itself.
				if (SlaveUnitId != 17)
				{
                    // The expander is zero-filled to the damage block's length, so indexing it in
                    // UpdateObjectsFromRegisters works and contributes no fault bits.
                    damageRegisters = master.ReadDataFromInputRegisters(SlaveUnitId, inputDamageRegistersList[index].StartAddress, (ushort)inputDamageRegistersList[index].RegistersNb, ref TError.damageError);                
					damageRegistersExpander = new ushort[damageRegisters.Count()];
                }
				else
				{
                    damageRegisters = master.ReadDataFromInputRegisters((byte)(SlaveUnitId + 1), inputDamageRegistersList[index].StartAddress, inputDamageRegistersList[index].RegistersNb, ref TError.damageError);
					damageRegistersExpander = master.ReadDataFromInputRegisters((byte)(SlaveUnitId + 2), inputDamageRegistersList[index].StartAddress, inputDamageRegistersList[index].RegistersNb, ref TError.damageErrorTwo);
                }
			}
			catch (Exception ex)
			{
				Utilities.LogsTools.AddLogToFile( Name + "Error froem 1th region " + index.ToString());
				throw ex;
			}
		}

		/// <summary>
		/// Applies one successful range read: marks this slave connected, re-arms the communication
		/// log flags of both ranges, and decodes each state register that has a matching element.
		/// </summary>
		private void UpdateObjectsFromRegisters(int i, List<AppObject> polon6000ElementsForSlaveId)
		{
			int z = 0;
			try
			{
				SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
				// Re-arming FirstLog lets the next outage on these ranges write a fresh
				// communication log.
				inputRegistersList[i].FirstLog = true;
				inputDamageRegistersList[i].FirstLog = true;
				// Example: StartAddress 10 and 3 registers keep the elements at addresses 10, 11
				// and 12, sorted by address.
				var elementsToUpdate = GetPolon6000ElementByInputRegisterAddressByRange(inputRegistersList[i].StartAddress, stateRegisters.Length, polon6000ElementsForSlaveId);				

                string key;
                AppObject ob;
				for (ushort j = 0; j < stateRegisters.Length; j++)
				{ 					
					z = j;
					int registerAdress = inputRegistersList[i].StartAddress + j;
					// Registers with no element at that exact address are skipped.
					ob = elementsToUpdate.Where(a => (a as IPolon6000Element).RegisterAddress == registerAdress).FirstOrDefault();

					if (ob != null)
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ob, State.connected, Tools.BoolToInt(true));
						// A register whose ElementExist flag is clear takes the not-existing path,
						// where only the damage state is driven, from the DeviceDamage bit.
						var ElementState = new ElementState(stateRegisters[j]);
						if (ElementState.ElementExist)
						{	
							// The central's own extra input registers are read on every successful
							// poll, before its states are set.
							if (ob is Polon6000 central)
								ReadPolonCetralModbusFunctions(central);

							// Elements in zone 0 keep their current states; only the connected
							// flag above is updated.
							if (ConnectedToZone(ob)) 
							{
								// Damage register j is assumed to belong to the same element as
								// state register j.
								if (SlaveUnitId != 17) key = GetDamageDescription(ob, damageRegisters[j], damageRegistersExpander[j]);
								else key = GetDamageDescription(ob, damageRegisters[j], damageRegistersExpander[j]);
								SetElementState(ob, ElementState, key);								
							}
						}
						else
						{
							SetStateAndLogForNotExistingElement(ob, ElementState);
						}
					}
				}			
			} catch(Exception ex)
			{
				Utilities.LogsTools.AddLogToFile( Name + "Error from 2nd region" + z.ToString() + " " + i.ToString());
				throw ex;
			}
		}

		/// <summary>
		/// Reads one register per possible input of the central. The error code of each read is
		/// written into TError.StateError, which the next ReadRegisters call overwrites.
		/// </summary>
		private void ReadPolonCetralModbusFunctions(Polon6000 central)
		{			
			foreach (RegisterInputData reg in central.PossibleRegisterInputs)
			{
				var dataValue = master.ReadDataFromInputRegisters(reg.SlaveUnitId, reg.RegisterAdress, 1, ref TError.StateError);
				if (reg.RegisterInputKind == ModbusOrderKinds.centralAlarmState)
				{					
					var registerInputAlarm = new RegisterInputInformation(dataValue[0]);					
					if (registerInputAlarm.AlarmCentralState)
					{
						var alarmValue = dataValue[0];
						System.Console.WriteLine("data value T");
						// Example: a value of 6 (bits 1 and 2 set, bit 0 clear) allows commit; a
						// value of 7 allows erase instead. Any other combination clears both
						// flags.
						central.CanCommitAlarm = !alarmValue.IsBitSet(0) && alarmValue.IsBitSet(1) && alarmValue.IsBitSet(2);
						central.CanEraseAlarm = alarmValue.IsBitSet(0) && alarmValue.IsBitSet(1) && alarmValue.IsBitSet(2);
						if (central.CanCommitAlarm || central.CanEraseAlarm)
							SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Connections.SendToAll(MessageType.CentralCanCommitAlarm, central);						
					}
					else
					{						
						// Reset messages go out only when a flag was set before, so an idle
						// central sends nothing on each poll.
						if (central.CanCommitAlarm || central.CanEraseAlarm)
						{
							System.Console.WriteLine("data value F " + central.CanCommitAlarm.ToString() + " " + central.CanEraseAlarm.ToString());
							central.CanCommitAlarm = false;
							central.CanEraseAlarm = false;
							SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Connections.SendToAll(MessageType.CentralCanEraseAlarm, central);
							SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Connections.SendToAll(MessageType.ResetCentralAlarmResults, central);
						}
					}
				} else
				{					
					// Other register kinds are stored on the central, and clients are notified
					// only when SetRegistrerInput reports a change.
					var registerInput = new RegisterInputInformation(dataValue[0]);
					if (central.SetRegistrerInput(reg, registerInput)) 
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.Connections.SendToAll(MessageType.CentralObelhaUpdate, central);	
				}							
			}
		}

		/// <summary>
		/// Only objects that implement the zone interface and have zone number 0 are excluded;
		/// objects without the interface always count as connected to a zone.
		/// </summary>
		private bool ConnectedToZone(AppObject ob)
		{
			var obInZone = ob as Torlaren.Integrations.Polon.P6000.IInPolon6000Zone;
			if (obInZone != null && obInZone.ZoneNb == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the first fault description whose bit is set in either damage register; objects
		/// without a damage state or without descriptions fall back to "Damage".
		/// </summary>
		private string GetDamageDescription(AppObject ob, ushort register, ushort registerExpander)
		{
			if (ob.PossibleStates.Contains(State.damage) && ob is Torlaren.Integrations.Polon.P6000.IPolon6000DamageDescription damageDescr)
			{
				foreach (DamageDescription d in damageDescr.PossibleFaultDescriptions)
				{
					if (register.IsBitSet(d.Bit) || registerExpander.IsBitSet(d.Bit))
					{
						return d.Description;
					}
				}

			}
			return "Damage";
		}

		/// <summary>
		/// Sets the test state first, so the alarm log text below can distinguish a test alarm from
		/// a fire alarm; then sets alarm and the remaining states.
		/// </summary>
		private void SetElementState(AppObject ob, ElementState ElementState, string keyDamageDescription)
		{
			SetElementStateAndLog(ob, State.test, ElementState.Test, LogType.PolonTestStart, Translation.dictionary.Instance["Test"], LogType.PolonTestEnd, Translation.dictionary.Instance["End of test"]);
			// Captured before the alarm state is written, so the comparisons below detect a
			// transition.
			bool oldValue = ob.HasActive(State.alarm);
			if (ob.PossibleStates.Contains(State.alarm))
			{
				SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ob, State.alarm, Tools.BoolToInt(ElementState.Alarm));
				if (ElementState.Alarm)
				{
					// alarmProgram is only raised here on the rising edge; for zones it is cleared
					// when the alarm ends, and other objects are not cleared in this method.
					if (oldValue != ElementState.Alarm) SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ob, State.alarmProgram, Tools.BoolToInt(true));					
					// A central runs its level check on every poll while in alarm; the edge
					// detection inside SetPolon6000Alarms keeps this from logging duplicates.
					if(ob is Polon6000)
					{
						SetPolon6000Alarms(ob); 
					}
					else if (!(ob is Polon6000Zone) && oldValue != ElementState.Alarm)
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.PolonStartAlarm, ob, ob.Name, ob.HasActive(State.test) ? Translation.dictionary.Instance["Test alarm"] : Translation.dictionary.Instance["Fire alarm"], DateTime.Now));
					}
				}
				else
				{
					// Zones write no start or end alarm log here; only their alarmProgram flag
					// follows the alarm.
					if (ob is Polon6000Zone)
					{
						if (!ob.HasActive(State.alarm) && ob.HasActive(State.alarmProgram)) SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ob, State.alarmProgram, Tools.BoolToInt(false));						
					}
					else if(oldValue != ElementState.Alarm)
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.PolonEndAlarm, ob, ob.Name, ob.HasActive(State.test) ? Translation.dictionary.Instance["End of test alarm"] : Translation.dictionary.Instance["End of fire alarm"], DateTime.Now, true));
					}					
				}
			}

			SetElementStatesAndLogs(ob, ElementState, keyDamageDescription);
		}

		/// <summary>
		/// Logs one alarm per word bit 1 to 4 that is set now and was clear in the previous poll.
		/// Example: previous 0b0010, current 0b0110 logs only the second-level alarm.
		/// </summary>
		private void SetPolon6000Alarms(AppObject ob)
		{

			if (actualCentraAlarmState.IsBitSet(1) &&
				!lastCentralAlarmState.IsBitSet(1))
			{
				SingletonBase<Kernel, Kernel.KernelFactory>.Instance
					.AddLog(new Alarm(LogType.PolonStartAlarm, ob, ob.Name, Translation.dictionary.Instance["First level fire alarm"], DateTime.Now));
			}
			if (actualCentraAlarmState.IsBitSet(2) && 
				!lastCentralAlarmState.IsBitSet(2))
			{
				SingletonBase<Kernel, Kernel.KernelFactory>.Instance
					.AddLog(new Alarm(LogType.PolonStartAlarm, ob, ob.Name, Translation.dictionary.Instance["Second level fire alarm"], DateTime.Now));
			}
			if (actualCentraAlarmState.IsBitSet(3) &&
				!lastCentralAlarmState.IsBitSet(3))
			{
				SingletonBase<Kernel, Kernel.KernelFactory>.Instance
					.AddLog(new Alarm(LogType.PolonStartAlarm, ob, ob.Name, Translation.dictionary.Instance["Preliminary fire alarm"], DateTime.Now));
			}
			if (actualCentraAlarmState.IsBitSet(4) && 
				!lastCentralAlarmState.IsBitSet(4))
			{
				SingletonBase<Kernel, Kernel.KernelFactory>.Instance
					.AddLog(new Alarm(LogType.PolonStartAlarm, ob, ob.Name, Translation.dictionary.Instance["Test alarm"], DateTime.Now));
			}
		}

		/// <summary>
		/// The damage description is pushed to the trouble cache on every call, even when the
		/// damage state did not change.
		/// </summary>
		private void SetElementStatesAndLogs(AppObject ob, ElementState ElementState, string keyDamageDescription)
		{
			SetElementStateAndLog(ob, State.damage, ElementState.Damage, LogType.PolonStartProblem, keyDamageDescription, LogType.PolonEndProblem, Translation.dictionary.Instance["End of damage"]);
			UpdateDamageDescription(ob, ElementState.Damage, keyDamageDescription);
			SetElementStateAndLog(ob, State.bypass, ElementState.Bypass, LogType.PolonBypassStart, Translation.dictionary.Instance["Blocked"], LogType.PolonBypassEnd, Translation.dictionary.Instance["Unblocked"]);
			SetElementStateAndLog(ob, State.on, ElementState.On, LogType.PolonOutputOn, Translation.dictionary.Instance["Output on"], LogType.PolonOutputOff, Translation.dictionary.Instance["Output off"]);
			SetElementStateAndLog(ob, State.deviceOn, ElementState.DeviceOn, LogType.PolonDeviceOn, Translation.dictionary.Instance["Device on"], LogType.PolonDeviceOff, Translation.dictionary.Instance["Device off"]);
			SetElementStateAndLog(ob, State.deviceDamage, ElementState.DeviceDamage, LogType.PolonDeviceDamaged, Translation.dictionary.Instance["Device damaged"], LogType.PolonEndDeviceDamaged, Translation.dictionary.Instance["End of damaged device"]);
			SetElementStateAndLog(ob, State.replace, ElementState.Replace, LogType.PolonElementReplaced, Translation.dictionary.Instance["Element replaced"], LogType.PolonEndElementReplaced, Translation.dictionary.Instance["End of replaced element"]);
			SetElementStateAndLog(ob, State.preAlarmSmoke, ElementState.PreAlarmSmoke, LogType.PolonPreAlarmSmoke, Translation.dictionary.Instance["Prealarm: SMOKE"], LogType.PolonEndPreAlarmSmoke, Translation.dictionary.Instance["End of prealarm: SMOKE"]);
			SetElementStateAndLog(ob, State.preAlarmTemp, ElementState.PreAlarmTemp, LogType.PolonPreAlarmTemp, Translation.dictionary.Instance["Prealarm: TEMPERATURE"], LogType.PolonEndPreAlarmTemp, Translation.dictionary.Instance["End of prealarm: TEMPERATURE"]);
			SetElementStateAndLog(ob, State.service, ElementState.Service, LogType.PolonElementInService, Translation.dictionary.Instance["Service"], LogType.PolonEndElementInService, Translation.dictionary.Instance["End of service"]);
		}

		/// <summary>
		/// Writes a state and logs only when SetState reports a real change.
		/// </summary>
		private void SetElementStateAndLog(AppObject ob, State state, bool stateValue, LogType logTypeBegin, string logBeginDescr, LogType logTypeEnd, string logEndDescr)
		{			
			if (SetState(ob, state, stateValue))
			{
				// Zones get zone-specific texts for test and bypass in place of the passed ones.
				if (ob is Polon6000Zone)
				{
					if (state == State.test)
					{
						AddLog(ob, stateValue, logTypeBegin, Translation.dictionary.Instance["Zone Test"], logTypeEnd, Translation.dictionary.Instance["End of test zone"]);
						return;
					}
					if(state == State.bypass)
					{
						AddLog(ob, stateValue, logTypeBegin, Translation.dictionary.Instance["Block Zone"], logTypeEnd, Translation.dictionary.Instance["End of block zone"]);
						return;
					}					
				}
				// A Polon6000 central writes a log here only for the alarm state; none of the
				// shown callers pass alarm, so a central's other state changes are set without a
				// DeviceLog.
				if (!(ob is Polon6000) || (ob is Polon6000 && state == State.alarm))
				{
					AddLog(ob, stateValue, logTypeBegin, logBeginDescr, logTypeEnd, logEndDescr);
				}
			}		
		}

		/// <summary>
		/// Used when the register reports that the element does not exist: the damage state follows
		/// the DeviceDamage bit, with an empty description.
		/// </summary>
		private void SetStateAndLogForNotExistingElement(AppObject ob, ElementState register)
		{
			SetElementStateAndLog(ob, State.damage, register.DeviceDamage, LogType.PolonStartProblem, "", LogType.PolonEndProblem, Translation.dictionary.Instance["End of damage"]);
			UpdateDamageDescription(ob, register.DeviceDamage, "");
		}

		

		/// <summary>
		/// Skips the kernel call when the value is already current; returns the kernel's result
		/// otherwise.
		/// </summary>
		private bool SetState(AppObject ob, State state, bool stateValue)
		{
			if (ob.HasActive(state) != stateValue)
			{
				return SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ob, state, Tools.BoolToInt(stateValue));
			}
			return false;
		}

		/// <summary>
		/// Chooses the begin or the end log type and text from the new state value.
		/// </summary>
		private void AddLog(AppObject ob, bool stateValue, LogType logTypeBegin, string logBeginDescr, LogType logTypeEnd, string logEndDescr)
		{
			if(stateValue) SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(logTypeBegin, ob, ob.Name, logBeginDescr, DateTime.Now, true));
			else SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(logTypeEnd, ob, ob.Name, logEndDescr, DateTime.Now, true));
		}

		/// <summary>
		/// Objects implementing IDeviceTrouble get the damage key set or unset; other objects are
		/// ignored.
		/// </summary>
		private void UpdateDamageDescription(AppObject ao, bool state, string keyDamage)
		{
			var problem = ao as IDeviceTrouble;
			if (problem != null)
			{
				if(state)
					problem.troubleCahe.setTroubleOnServer(keyDamage);
				else
					problem.troubleCahe.unsetTroubleOnServer(keyDamage);
			}
		}

		/// <summary>
		/// Writes the communication log once while FirstLog is true and the error is
		/// isConnectedError. For the alarm range, the flag returns to true only when
		/// CreateRegistersLists creates a new range.
		/// </summary>
		private void UpdateCentralStates_OnTransmisionError(RegistersToRead registersPackageToRead, Modbus.CommunicationModbusExceptionCode errorCode)
		{
			try
			{
				// log
				if (registersPackageToRead.FirstLog && errorCode == Modbus.CommunicationModbusExceptionCode.isConnectedError)
				{
					SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ModbusMasterChannel, this, Name, Translation.dictionary.Instance["ModbusCommunicationError"] +": " + Translation.dictionary.Instance["Input registers"] + 
						" (" + Translation.dictionary.Instance["Start address"]+ ": " + registersPackageToRead.StartAddress.ToString() 
						+ " " + Translation.dictionary.Instance["Number of registers"] + ": " + registersPackageToRead.RegistersNb.ToString() + ")", DateTime.Now, true));
					registersPackageToRead.FirstLog = false;
				}
				// When the parent is a Polon6000, the error is also written to the diagnostic log.
				var father = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
				if (father is Polon6000)
				{
					Utilities.Tools.Logs.DiagnosticLogTools.Instance.AddLog(Utilities.Enums.LogSectionType.Polon, Utilities.Enums.LogsType.All, new string[] { "UpdateCentralStates_OnTransmisionError II" });
				}
			} catch(Exception)
			{
				Utilities.LogsTools.AddLogToFile(Name + " " + registersPackageToRead.StartAddress.ToString() + " ReadingRegisterErrorHandling");
			}
		}

		/// <summary>
		/// Logs once per outage for the range at index i, then marks disconnected every element
		/// whose RegisterAddress lies in that range's addresses; failures are only written to the
		/// file log.
		/// </summary>
		private void UpdateObjectsStates_OnTransmisionError(List<RegistersToRead> registersPackageToRead, int i, Modbus.CommunicationModbusExceptionCode errorCode, List<AppObject> polon6000ElementsForSlaveId)
		{
			try
			{
				// log
				if (registersPackageToRead[i].FirstLog && errorCode == Modbus.CommunicationModbusExceptionCode.isConnectedError)
				{
					SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ModbusMasterChannel, this, Name, Translation.dictionary.Instance["ModbusCommunicationError"] + ": " + Translation.dictionary.Instance["Input registers"] +
						" (" + Translation.dictionary.Instance["Start address"] + ": " + registersPackageToRead[i].StartAddress.ToString()
						+ " " + Translation.dictionary.Instance["Number of registers"] + ": " + registersPackageToRead[i].RegistersNb.ToString() + ")", DateTime.Now, true));
					registersPackageToRead[i].FirstLog = false;
				}
				// Example: StartAddress 20 with 3 registers checks addresses 20, 21 and 22.
				for (ushort j = 0; j < registersPackageToRead[i].RegistersNb; j++)
				{
					var ob = GetPolon6000ElementByInputRegisterAddress((ushort)(registersPackageToRead[i].StartAddress + j), polon6000ElementsForSlaveId);
					if (ob != null) SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ob, State.connected, Tools.BoolToInt(false));
				}
			}
			catch (Exception)
			{
				Utilities.LogsTools.AddLogToFile(Name + " " + registersPackageToRead[i].StartAddress.ToString() + " ReadingRegisterErrorHandling");
			}
		}

		/// <summary>
		/// Collects the elements served by this slave: children of ParentId with a matching unit
		/// id, plus the parent itself when it is a Polon6000 with the same unit id.
		/// </summary>
		private List<AppObject> GetPolon6000ElementsForSlaveId()
		{
			var allAppObjectsInSlave6000 = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAllChildrenForParentId(ParentId)
				.Where(ao => ao is IPolon6000Element && (ao as IPolon6000Element).SlaveUnitId == SlaveUnitId)
				.ToList();
			var slaveObject = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
			if(slaveObject != null && slaveObject is Polon6000 && (slaveObject as IPolon6000Element).SlaveUnitId == SlaveUnitId)
			{
				allAppObjectsInSlave6000.Add(slaveObject);
			}
			return allAppObjectsInSlave6000;
		}

		/// <summary>
		/// Returns the first element whose RegisterAddress matches, or null if none does.
		/// </summary>
		private AppObject GetPolon6000ElementByInputRegisterAddress(ushort registerAddress, List<AppObject> polon6000ElementsForSlaveId)
		{
			return polon6000ElementsForSlaveId
				.Where(ao => (ao as IPolon6000Element).RegisterAddress == registerAddress)
				.FirstOrDefault();
		}

		/// <summary>
		/// Enumerable.Range(start, length) covers start to start + length - 1 inclusive.
		/// </summary>
		private List<AppObject> GetPolon6000ElementByInputRegisterAddressByRange(ushort registerAddressStart, int length, List<AppObject> polon6000ElementsForSlaveId)
		{
			var addressesRange = Enumerable.Range(registerAddressStart,length);
			return polon6000ElementsForSlaveId
				.Where(x => addressesRange.Contains((x as IPolon6000Element).RegisterAddress))
				.OrderBy(x => (x as IPolon6000Element).RegisterAddress).ToList();
		}

		#region Helpers To Read registers
		/// <summary>
		/// Must run before polling, and again after elements change. Until it runs, the range lists
		/// are empty and a poll reads only the alarm word.
		/// </summary>
		public void CreateRegistersLists()
		{
			CreateRegistersAlarm(ref inputAlarmRegister);
			CreateRegistersList(ref inputRegistersList, true);
			CreateRegistersList(ref inputDamageRegistersList, false);
		}

		private void CreateRegistersAlarm(ref RegistersToRead registersToRead)
		{
			registersToRead = new RegistersToRead(0x0000, 0x0001);

		}
		/// <summary>
		/// Builds contiguous read ranges from the elements' state addresses (IsRegisterAddress
		/// true) or damage addresses (false).
		/// </summary>
		private void CreateRegistersList(ref List<RegistersToRead> registersToRead, bool IsRegisterAddress)
		{
			if(registersToRead == null)
			{
				registersToRead = new List<RegistersToRead>();
			}
			// The list is rebuilt from scratch, so repeated calls do not accumulate ranges.
			registersToRead.Clear();
			var addresses = new List<ushort>();			
			ushort startAddress;
			byte length;
			foreach (var ao in GetPolon6000ElementsForSlaveId())
			{
				if(IsRegisterAddress)
				{
					addresses.Add((ao as IPolon6000Element).RegisterAddress);	
				} else
				{
					addresses.Add((ao as IPolon6000Element).DamageRegisterAddress);	
				}
			}
			// Sorting is what lets adjacent addresses merge into one range. Example: 10, 11, 12,
			// 20 gives ranges (10, 3) and (20, 1); duplicate addresses collapse into one range
			// entry.
			addresses.Sort();
			if (addresses.Count > 0)
			{
				int i = 0;
				do
				{
					//start address of a range
					startAddress = addresses[i];
					//check length of a range
					length = 0x0001;
					// i advances with j, so after a gap or at the length cap the next range starts
					// at the first address not yet covered.
					for (int j = i; j < addresses.Count - 1; j++)
					{
						i++;
						if (addresses[j + 1] - addresses[j] != 0x0001) break;
						length++;
						// Caps a range at 125 registers; the following address starts a new range.
						if (length == 0x007D) break;
					}					
					registersToRead.Add(new RegistersToRead(startAddress, length));
				} while (startAddress + length - 0x0001 < addresses.Max());
			}	

		}

		#endregion

		#region Input and output aoppobjects
		/// <summary>
		/// Returns no parents, physical or logical, for this element.
		/// </summary>
		public override IEnumerable<AppObject> GetParents(IEnumerable<AppObject> elements)
		{
			return AppObject.s_emptyParents;
		}

		public override IEnumerable<AppObject> GetLogicalParents(IEnumerable<AppObject> elements)
		{
			return AppObject.s_emptyParents;
		}
        #endregion

        #region Possible Logs
        /// <summary>
        /// Adds the Modbus channel log types ahead of the base class's types; the property is
        /// excluded from XML serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				var list = new List<LogType> {
						LogType.ModbusMasterResponse,
						LogType.WrongLoginToBkpCentral,
						LogType.ModbusMasterChannel,
						LogType.ModbusMasterChannelError
					};
				list.AddRange(base.PossibleLogTypes);
				return list;
			}
		}
		#endregion
		/// <summary>
		/// Error codes of the state read, the damage read and the second damage read; each starts
		/// at fineResponse.
		/// </summary>
		private class TransError
		{
			[NonSerialized] 
			public Modbus.CommunicationModbusExceptionCode StateError = Modbus.CommunicationModbusExceptionCode.fineResponse;
			[NonSerialized]
			public Modbus.CommunicationModbusExceptionCode damageError = Modbus.CommunicationModbusExceptionCode.fineResponse;
			[NonSerialized]
			public Modbus.CommunicationModbusExceptionCode damageErrorTwo = Modbus.CommunicationModbusExceptionCode.fineResponse;
			/// <summary>
			/// True only when all three codes are fineResponse.
			/// </summary>
			public bool NoError 
			{
				get { return StateError == Modbus.CommunicationModbusExceptionCode.fineResponse && 
							 damageError == Modbus.CommunicationModbusExceptionCode.fineResponse &&
							 damageErrorTwo == Modbus.CommunicationModbusExceptionCode.fineResponse; 
				} 
			}
			/// <summary>
			/// True when any code is isConnectedError or othertError; other non-fine codes make
			/// both properties false.
			/// </summary>
			public bool someImportantError 
			{ 
				get { return someImportantErrorPart(StateError) ||
							 someImportantErrorPart(damageError) ||
							 someImportantErrorPart(damageErrorTwo); } 
			}
			private bool someImportantErrorPart(Modbus.CommunicationModbusExceptionCode errorCode)
			{
				return (errorCode == Modbus.CommunicationModbusExceptionCode.isConnectedError || errorCode == Modbus.CommunicationModbusExceptionCode.othertError);
			}
        }


		/// <summary>
		/// One contiguous register range. RegistersNb is a byte, and the builder keeps it at 125 or
		/// below.
		/// </summary>
		[Serializable]
		protected class RegistersToRead
		{
			public ushort StartAddress;
			public byte RegistersNb;
			/// <summary>
			/// Gates the communication log so that one error log is written per outage; the
			/// parameterless constructor leaves it false.
			/// </summary>
			public bool FirstLog;

			public RegistersToRead() { }

			public RegistersToRead(ushort startAddress, byte registersNb)
			{
				StartAddress = startAddress;
				RegistersNb = registersNb;
				FirstLog = true;
			}
		}
    }
}
