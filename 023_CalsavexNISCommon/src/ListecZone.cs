/*
 * Models one zone of a Listec central. It turns 16-bit Modbus register values into kernel states,
 * logs, trouble entries and temperature measurements, and sends zone commands back to the central.
 * SetElementState is the entry point for register data: it caches the live and latched status
 * words, ORs their alarm, pre-alarm and fault flags, and passes each flag to a Set* helper. Each
 * helper changes a state through the Kernel singleton and logs only when that state really flips.
 * AddOrUpdateMeasure keeps ActualMeasureData and sorts the mean temperature into one of five
 * levels, tracking the active level in CurrentTemperatureState. DoCommand maps orders to a
 * ZoneCommand word written to the parent central's ZONE_COMMAND block at offset Nb - 1.
 */
namespace Calsavex.NIS.Common
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Serialization;
	using Calsavex.NIS.Common.DeviceTrouble;
	using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
	using Calsavex.NIS.Common.Essential.MeasureData;
	using Calsavex.NIS.Common.Listec;
	using IntegrationsCommunication.Modbus;
	using IntegrationsCommunication.Modbus.Commonn;
	using Logs.Enum;

	/// <summary>
	/// Persisted zone element. Runtime status words, measurements and computed states are excluded
	/// from serialization, while number, name data, MeasureSettings and TemperatureSettingsEnabled
	/// are kept.
	/// </summary>
	[Serializable()]
	public class ListecZone : SimpleElemWithNb, INotLicensed, IListecMeasurent, IListecElementTrouble
	{
		#region ZoneStatuses
		/// <summary>
		/// Last decoded ZONE_STATUS word. It is null until the first such register arrives and is
		/// reset to null by every SetConnectedState(false), so flag evaluation treats a missing
		/// word as all flags off.
		/// </summary>
		[NonSerialized()]
		private ZoneStatus ZoneStat;
		/// <summary>
		/// Last decoded ZONE_STATUS_LATCHED word, with the same lifetime as ZoneStat. Its flags are
		/// ORed with the live ones, so a latched alarm stays active after the live bit drops.
		/// </summary>
		[NonSerialized()]
		private ZoneStatusLatched ZoneStatLatched;
		#endregion //ZoneStatuses

		#region Properties

		/// <summary>
		/// Runtime measurement results, filled by AddOrUpdateMeasure and cleared on a real
		/// disconnect. They are not written to XML.
		/// </summary>
		[XmlIgnore()]
		public List<MeasureResult> ActualMeasureData { get; set; }
		/// <summary>
		/// Configured temperature limits. Both constructors guarantee a non-null list, and
		/// CompareMeasure compares this list item by item in order.
		/// </summary>
		public List<MeasureSettings> MeasureSettings { get; set; } 

		public override int MaxNb => ListecTools.MaxZones;
		public override string DefaultNameDictionaryKey => "Zone";

		/// <summary>
		/// These three flags read the kernel state that the matching Set* helper maintains, not the
		/// cached status words.
		/// </summary>
		[XmlIgnore()]
		[IgnorePropertyOnComparasion()]
		public bool InRevisionMode => HasActive(State.service);
		[XmlIgnore()]
		[IgnorePropertyOnComparasion()]
		public bool HasAlternativeThreshold => HasActive(State.alternativeAlarmThreshold);
		[XmlIgnore()]
		[IgnorePropertyOnComparasion()]
		public bool HasMaxOnly => HasActive(State.maxOnlyAlarmThreshold);

		#endregion //Properties

		#region Constructors
		/// <summary>
		/// Parameterless constructor needed by XmlSerializer. It only makes sure MeasureSettings is
		/// a usable empty list.
		/// </summary>
		public ListecZone()
		{
			if (MeasureSettings == null)
				MeasureSettings = new List<MeasureSettings>();
		}

		/// <summary>
		/// The display name is the given name plus the number, so name "Zone", parent 10 and nb 3
		/// give "Zone 3". DeviceElementInformation starts empty, which lets
		/// CopyPropertiesFromAnother fill it later.
		/// </summary>
		public ListecZone(string name, long parent, int nb)
			: base(string.Concat(name, " ", nb.ToString()), nb, parent)
		{
			this.Nb = nb;
			DeviceElementInformation = "";

			if (MeasureSettings == null)
				MeasureSettings = new List<MeasureSettings>();
		}
		#endregion Constructors

		/// <summary>
		/// Master switch for temperature limits. When it is false, getMeasureSettings returns null
		/// and AddOrUpdateMeasure assigns no level.
		/// </summary>
		public bool TemperatureSettingsEnabled { get; set; }

		#region Method SetObjectState
		/// <summary>
		/// All Set* helpers follow one pattern. They do nothing when the kernel state already
		/// equals the requested value, and they log only if Kernel.SetState reports that it applied
		/// the change. Here, raising the state logs a Damage entry and clearing it logs a
		/// DeviceLog.
		/// </summary>
		private void SetDamage(bool val)
		{
			if (HasActive(State.damage) != val)
				if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.damage, val))
				{
					if (val)
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Damage(LogType.ZoneDamage, this,
							Name, Translation.dictionary.Instance["Zone damage"], DateTime.Now));
					else
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ZoneDamageEnd,
							this, Name, Translation.dictionary.Instance["End of zone damage"], DateTime.Now));
				}
		}

		/// <summary>
		/// The inversion is deliberate to the code: val is the device's "zone enabled" bit and
		/// bypass is its negation. With ZoneEnabled false, bypass becomes true and ZoneDisabled is
		/// logged; with true, bypass clears and ZoneEnabled is logged.
		/// </summary>
		private void SetBypass(bool val)
		{
			if (HasActive(State.bypass) != !val)
				if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.bypass, !val))
				{
					LogType logType = val ? LogType.ZoneEnabled : LogType.ZoneDisabled;
					SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
				}
		}

		/// <summary>
		/// Tracks inspection mode in State.service. The log text comes from translation keys rather
		/// than from the log type description.
		/// </summary>
		private void SetRevision(bool val)
		{
			if (InRevisionMode != val)
				if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.service, val))
				{
					LogType logType = val ? LogType.ZoneRevisionOn : LogType.ZoneRevisionOff;
					string logMessage = val ? Translation.dictionary.Instance["InspectionModeOn"] : Translation.dictionary.Instance["InspectionModeOff"];
					SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(logType, this, Name, logMessage, DateTime.Now));
				}
		}

		/// <summary>
		/// Keeps State.maxOnlyAlarmThreshold in step with the status word. The log type written on
		/// each flip is picked by val.
		/// </summary>
		private void SetMaxOnly(bool val)
		{
			if (HasActive(State.maxOnlyAlarmThreshold) != val)
				if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.maxOnlyAlarmThreshold, val))
				{
					LogType logType = val ? LogType.ZoneDisabledMaxOnlyAlarm : LogType.ZoneEnabledMaxOnlyAlarm;
					SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
				}
		}

		/// <summary>
		/// Tracks which threshold set is active. AddOrUpdateMeasure reads this state to choose
		/// between alternative and normal temperature settings.
		/// </summary>
		private void SetSelectAlternative(bool val)
		{
			if (HasActive(State.alternativeAlarmThreshold) != val)
				if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alternativeAlarmThreshold, val))
				{
					LogType logType = val ? LogType.ZoneAlternativeThresholdSelected : LogType.ZoneNormalThresholdSelected;
					SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
				}
		}

		#endregion SetObjectState

		#region Interface INotLicensed
		/// <summary>
		/// A zone counts as enabled only when it is connected and not bypassed, so a disconnected
		/// zone is disabled whatever its bypass state.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return (!HasActive(State.bypass) && HasActive(State.connected));
			}
		}
		#endregion 

		#region Interface IListecElement
		public ListecElementType ElemType
		{
			get
			{
				return ListecElementType.Zone;
			}
		}

		#region Method SetObjectState
		/// <summary>
		/// Raising the max alarm also sets State.alarmProgram and logs an Alarm. Clearing it logs a
		/// DeviceLog and leaves alarmProgram as it is.
		/// </summary>
		private void SetMaxAlarm(bool val)
		{
			if (HasActive(State.maxAlarm) != val)
				if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.maxAlarm, val))
				{
					LogType logType = val ? LogType.ZoneMaxIgnitionAlarm : LogType.ZoneMaxIgnitionAlarmEnd;
					if (val)
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarmProgram, true);
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
					}
					else
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
				}
		}

		/// <summary>
		/// Same handling as SetMaxAlarm, applied to State.differentialAlarm with the differential
		/// alarm log types.
		/// </summary>
		private void SetAlgorithmAlarm(bool val)
		{
			if (HasActive(State.differentialAlarm) != val)
				if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.differentialAlarm, val))
				{
					LogType logType = val ? LogType.ZoneDifferentialIgnitionAlarm : LogType.ZoneDifferentialIgnitionAlarmEnd;
					if (val)
					{
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.alarmProgram, true);
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
					}
					else
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
				}
		}

		/// <summary>
		/// Pre-alarms never touch alarmProgram, and both directions are logged as DeviceLog.
		/// </summary>
		private void SetMaxPreAlarm(bool val)
		{
			if (HasActive(State.maxPrealarm) != val)
				if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.maxPrealarm, val))
				{
					LogType logType = val ? LogType.ZoneMaxPreIgnitionAlarm : LogType.ZoneMaxPreIgnitionAlarmEnd;
					SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
				}
		}

		private void SetAlgorithmPreAlarm(bool val)
		{
			if (HasActive(State.differentialPreAlarm) != val)
				if (SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.differentialPreAlarm, val))
				{
					LogType logType = val ? LogType.ZoneDifferentialPreIgnitionAlarm : LogType.ZoneDifferentialPreIgnitionAlarmEnd;
					SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(logType, this, Name, Log.GetTypeDescription(logType), DateTime.Now));
				}
		}
		#endregion SetObjectState
		#endregion Interface IListecElement

		#region Interface IListecMeasurent
		/// <summary>
		/// Only ZONE_TEMP_0 counts as temperature data. This decides both whether a value is scaled
		/// as a measurement and whether trouble descriptions are skipped.
		/// </summary>
		private bool IsTemperatureData(ListecCommandTag tag)
		{
			bool res = false;
			if ((tag == ListecCommandTag.ZONE_TEMP_0))
			{
				return true;
			}
			return res;
		}

		/// <summary>
		/// The unit is reset to empty on every call. Any tag other than ZONE_TEMP_0 returns
		/// Unknown, which makes SetElementState drop the value.
		/// </summary>
		public ListecTemperatureType GetTemperatureType(ListecCommandTag t, ref string unit)
		{
			unit = "";
			ListecTemperatureType res = ListecTemperatureType.Unknown;
			if ((t == ListecCommandTag.ZONE_TEMP_0))
			{
				res = ListecTemperatureType.ZoneMeanTemperature;
				unit = "°C";
			}
			return res;
		}

		/// <summary>
		/// Parsing of ALL DATA to element (returns false when parsing failed)
		/// </summary>
		public bool SetElementState(ushort data, ListecCommandTag command)
		{
			// The method returns true for every tag it gets through, including unrecognised tags
			// that only trigger re-evaluation. It returns false only when an exception was caught.
			try
			{
				bool alarm = false;
				bool algAlarm = false;
				bool preAlarm = false;
				bool algPreAlarm = false;
				bool damage = false;

				// A configured zone is marked connected and its revision, max-only,
				// alternative-threshold and enable bits are synced to kernel states. An
				// unconfigured zone is disconnected, which also discards both cached words.
				if (command == ListecCommandTag.ZONE_STATUS)
				{
					ZoneStat = new ZoneStatus(data);
					if (ZoneStat.ZoneConfigured)
					{
						SetConnectedState(ZoneStat.ZoneConfigured);

						this.SetRevision(ZoneStat.ZoneInRevisionMode);
						this.SetMaxOnly(ZoneStat.ZoneMaxOnlyActive);
						this.SetSelectAlternative(ZoneStat.ZoneAlternativeThresholdSelected);
						this.SetBypass(ZoneStat.ZoneEnabled);
					}
					else
						SetConnectedState(false);
				}
				else if (command == ListecCommandTag.ZONE_STATUS_LATCHED)
				{
					// The latched word is only stored here. Its flags take effect in the combined
					// evaluation below.
					ZoneStatLatched = new ZoneStatusLatched(data);
				}
				else if (IsConnected && IsTemperatureData(command))
				{
					// The register is read as signed 16-bit in tenths of a degree: 235 becomes
					// 23.5, and 0xFF9C becomes -100, which gives -10.0. The TemperatureWarning
					// marker is passed on unscaled so it is not mistaken for a real reading.
					double value = (short)data;

					if ((short)data == ListecTools.TemperatureWarning)
						value = ListecTools.TemperatureWarning;
					else
						value = value*0.1;

					string unit = "";
					ListecTemperatureType temperatureType = this.GetTemperatureType(command, ref unit);
					if (temperatureType != ListecTemperatureType.Unknown)
					{
						var measure = new ListecMeasureResult(temperatureType);
						measure.Unit = unit;
						measure.Value = value;
						SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetMeasure(this, measure);
					}
				}

				// Each flag is true if either the live or the latched word has it, with a null
				// word counting as false. The re-evaluation runs after every register, so a
				// latched-only read can raise or clear alarms too.
				if (IsConnected)
				{
					alarm = (((this.ZoneStat != null) ? this.ZoneStat.ZoneMaxAlarm : false) || ((this.ZoneStatLatched != null) ? this.ZoneStatLatched.ZoneMaxAlarm : false));
					algAlarm = (((this.ZoneStat != null) ? this.ZoneStat.ZoneAlgorithmSpecificAlarm : false) || ((this.ZoneStatLatched != null) ? this.ZoneStatLatched.ZoneAlgorithmSpecificAlarm : false));
					preAlarm = (((this.ZoneStat != null) ? this.ZoneStat.ZoneMaxPreAlarm : false) || ((this.ZoneStatLatched != null) ? this.ZoneStatLatched.ZoneMaxPreAlarm : false));
					algPreAlarm = (((this.ZoneStat != null) ? this.ZoneStat.ZoneAlgorithmSpecificPreAlarm : false) || ((this.ZoneStatLatched != null) ? this.ZoneStatLatched.ZoneAlgorithmSpecificPreAlarm : false));
					damage = (((this.ZoneStat != null) ? this.ZoneStat.ZoneFault : false) || ((this.ZoneStatLatched != null) ? this.ZoneStatLatched.ZoneFault : false));

					// Alarms are applied before pre-alarms and damage, so the alarm logs for one
					// register are written in that order.
					this.SetMaxAlarm(alarm);
					this.SetAlgorithmAlarm(algAlarm);
					this.SetMaxPreAlarm(preAlarm);
					this.SetAlgorithmPreAlarm(algPreAlarm);

					this.SetDamage(damage);
					// Trouble descriptions are derived from the status register just received;
					// temperature registers are skipped. Each trouble is set or unset on the
					// server to match its current flag.
					var troubles = ListecTools.GetDamageDescription(data,this);
					if (troubles != null && !IsTemperatureData(command))
					{
						foreach (ListecCentralTroubleStatus trStat in troubles)
						{
							if (trStat.IsDamageActive)
							{
								this.troubleCahe.setTroubleOnServer(trStat.Description);
							}
							else
							{
								this.troubleCahe.unsetTroubleOnServer(trStat.Description);
							}
						}
					}
				}
				else
					SetConnectedState(false);

				return true;
			}
			catch (Exception ex)
			{
				// Any failure marks the zone disconnected, which clears cached status and
				// troubles, and is logged only to the error file.
				SetConnectedState(false);
				Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " " + ElemType.ToString() + " Error: ", ex);
			}
			return false;
		}

		/// <summary>
		/// Server troubles are cleared before the base call. The status words are always dropped on
		/// a disconnect, but measurements are cleared only when the base reports that the connected
		/// state really changed.
		/// </summary>
		public override bool SetConnectedState(bool value)
		{
			if (!value)
				this.troubleCahe?.clearOnServer();

			bool result = base.SetConnectedState(value);
			if (!value)
			{
				ZoneStat = null;
				ZoneStatLatched = null;
				if (result)
				{
					ActualMeasureData?.Clear();
				}
			}

			return result;
		}

		#region PossibleLogTypes
		/// <summary>
		/// Every log type that the Set* helpers, SetZoneCommand and GetTemperatureStateChangedLog
		/// can produce is listed here, on top of the base list.
		/// </summary>
		[XmlIgnore()]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				List<LogType> res = new List<LogType>();
				res.AddRange(base.PossibleLogTypes);
				res.Add(LogType.DetectorNotInitialized);

				//Zone
				res.Add(LogType.ZoneDamageCommandError);
				res.Add(LogType.ZoneMaxPreIgnitionAlarm);
				res.Add(LogType.ZoneMaxPreIgnitionAlarmEnd);
				res.Add(LogType.ZoneMaxIgnitionAlarm);
				res.Add(LogType.ZoneMaxIgnitionAlarmEnd);
				res.Add(LogType.ZoneDifferentialPreIgnitionAlarm);
				res.Add(LogType.ZoneDifferentialPreIgnitionAlarmEnd);
				res.Add(LogType.ZoneDifferentialIgnitionAlarm);
				res.Add(LogType.ZoneDifferentialIgnitionAlarmEnd);
				res.Add(LogType.CommandError);
				res.Add(LogType.Command);

				// Z_Status1
				res.Add(LogType.ZoneAlternativeThresholdSelected);
				res.Add(LogType.ZoneCommandError);
				res.Add(LogType.ZoneNormalThresholdSelected);
				res.Add(LogType.ZoneDisabledMaxOnlyAlarm);
				res.Add(LogType.ZoneEnabledMaxOnlyAlarm);
				res.Add(LogType.ZoneRevisionOn);
				res.Add(LogType.ZoneRevisionOff);
				res.Add(LogType.ZoneEnabled);
				res.Add(LogType.ZoneDisabled);
				res.Add(LogType.ZoneDamage);
				res.Add(LogType.ZoneDamageEnd);

				// temperature alarms and prealarms temperatures
				res.Add(LogType.ZoneAlarmTemperatureStateUnknown);
				res.Add(LogType.ZoneAlarmTemperatureStateNormal);
				res.Add(LogType.ZoneAlarmTemperatureStateHigh);
				res.Add(LogType.ZoneAlarmTemperatureStateNormalToHigh);
				res.Add(LogType.ZoneAlarmTemperatureStateNormalToMinimum);
				res.Add(LogType.ZoneAlarmTemperatureStateMinimum);
				res.Add(LogType.ZoneAlarmTemperatureStateMinimumToLow);
				res.Add(LogType.ZoneAlarmTemperatureStateLow);

				return res;
			}
		}

		#endregion //PossibleLogTypes

		#region PossibleStates
		/// <summary>
		/// The five temperature levels are the states that AddOrUpdateMeasure sets and clears
		/// through CurrentTemperatureState.
		/// </summary>
		[XmlIgnore()]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				List<State> res = new List<State>();
				res.AddRange(base.PossibleStates);

				res.Add(State.maxAlarm);
				res.Add(State.maxPrealarm);
				res.Add(State.differentialAlarm);
				res.Add(State.differentialPreAlarm);
				res.Add(State.service);
				res.Add(State.bypass);
				res.Add(State.damage);
				res.Add(State.maxOnlyAlarmThreshold);
				res.Add(State.alternativeAlarmThreshold);

				//temperature levels
				res.Add(State.maximum);
				res.Add(State.high);
				res.Add(State.medium);
				res.Add(State.low);
				res.Add(State.minimum);

				return res;
			}
		}
		#endregion //PossibleStates

		#region PossibleOrders
		/// <summary>
		/// Each of these six orders has a matching case in DoCommand.
		/// </summary>
		[XmlIgnore()]
		public override IEnumerable<Order> PossibleOrders
		{
			get
			{
				return new List<Order>
					{
						new Order(OrderKind.blockElement),
						new Order(OrderKind.unblockElement),
						new Order(OrderKind.selectAlternativeTreshold),
						new Order(OrderKind.selectNormalTreshold),
						new Order(OrderKind.enableMaxOnly),
						new Order(OrderKind.disableMaxOnly)
					};
			}
		}
		#endregion //PossibleOrders
		#endregion Interface IListecMeasurent

		#region Redefinition of standard methods
		/// <summary>
		/// Nb is always copied. DeviceElementInformation is taken from the other zone only when
		/// this one's is null or empty, so an existing value is never overwritten.
		/// </summary>
		public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
		{
			base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);

			if (anotherAppObject is ListecZone app)
			{
				this.Nb = app.Nb;
				if (String.IsNullOrEmpty(this.DeviceElementInformation))
				{
					this.DeviceElementInformation += app.DeviceElementInformation;
				}
			}
		}

		/// <summary>
		/// Two zones count as the same when their numbers match. Parent and name are not compared
		/// here.
		/// </summary>
		public override bool IsTheSame(AppObject objectToCompare)
		{
			if (objectToCompare is ListecZone app)
			{
				return app.Nb == this.Nb;
			}
			else return base.IsTheSame(objectToCompare);
		}
		#endregion Redefinition of standard methods

		#region ZoneCommand
		/// <summary>
		/// Walks up the ParentId chain to the first ListecCentral. If none is found, or the central
		/// has no ZONE_COMMAND entry, nothing is sent and nothing is logged.
		/// </summary>
		private void SetZoneCommand(ZoneCommand cmd, string commandName)
		{
			try
			{
				AppObject element = null;
				element = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(ParentId);
				while (element != null && !(element is ListecCentral))
				{
					element = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(((SystemElem)element).ParentId);
				}

				if (element != null)
				{
					ListecCentral central = element as ListecCentral;
					if (central != null)
					{
						ListecCommandItem command = central.GetCommandByTag(ListecCommandTag.ZONE_COMMAND);
						if (command != null)
						{
							CommunicationModbusExceptionCode ex = CommunicationModbusExceptionCode.Nothing;
							// A single register is written at StartRegisterAddress + Nb - 1: with
							// start 100, zone 3 writes register 102. The value written is the
							// ZoneCommand code.
							central.WriteRegisters(command.Command, (ushort)(command.StartRegisterAddress + (this.Nb - 1)), new[] { (ushort)cmd }, ref ex);
							if (ex != CommunicationModbusExceptionCode.Nothing)
							{
								// A Modbus exception code is turned into an exception so that it
								// reaches the ZoneCommandError handler below.
								throw new ModbusSlaveException(Translation.dictionary.Instance["CommandError"] + " " + commandName + " " + ex.ToString());
							}
						}
					}
				}
			}
			catch (ModbusSlaveException sle)
			{
				Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " SetSensorCommand " + cmd.ToString() + " error: ", sle);
				SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ZoneCommandError, this, Name, (Log.GetTypeDescription(LogType.ZoneCommandError) + " " + Translation.dictionary.Instance["CommandError"] + " " + commandName), DateTime.Now));
			}
			catch (Exception ex)
			{
				// Any other failure, such as a parent that is not a SystemElem, is logged as
				// ZoneDamageCommandError instead.
				Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec " + Name + " SetZoneCommand " + cmd.ToString() + " error: ", ex);
				SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new DeviceLog(LogType.ZoneDamageCommandError, this, Name, (Log.GetTypeDescription(LogType.ZoneDamageCommandError) + " " + Translation.dictionary.Instance["CommandError"] + " " + commandName), DateTime.Now));
			}
		}
		#endregion //ZoneCommand

		#region Testing

		#region GetPossibleStatesGroups

		/// <summary>
		/// Hand-listed state combinations used for testing. Base combinations are added only when
		/// they hold no maxPrealarm, no maxAlarm and no temperature level. The final count is
		/// written to the console.
		/// </summary>
		public override IEnumerable<List<State>> GetPossiblePairState()
		{
			List<List<State>> pairList = new List<List<State>>();
			pairList.Add(new List<State>() { State.connected, State.maxAlarm, State.maxOnlyAlarmThreshold });

			pairList.Add(new List<State>() { State.connected, State.maxAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
			pairList.Add(new List<State>() { State.connected, State.maxAlarm, State.alternativeAlarmThreshold });

			pairList.Add(new List<State>() { State.connected, State.differentialAlarm, State.maxAlarm, State.maxOnlyAlarmThreshold });
			pairList.Add(
				new List<State>() { State.connected, State.differentialAlarm, State.maxAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
			pairList.Add(new List<State>() { State.connected, State.differentialAlarm, State.maxAlarm, State.alternativeAlarmThreshold });

			pairList.Add(new List<State>() { State.connected, State.differentialAlarm, State.alternativeAlarmThreshold });
			pairList.Add(new List<State>() { State.connected, State.differentialAlarm, State.maxOnlyAlarmThreshold });
			pairList.Add(
				new List<State>() { State.connected, State.differentialAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });

			pairList.Add(new List<State>() { State.connected, State.maxPrealarm, State.maxOnlyAlarmThreshold });

			pairList.Add(new List<State>() { State.connected, State.maxPrealarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
			pairList.Add(new List<State>() { State.connected, State.maxPrealarm, State.alternativeAlarmThreshold });

			pairList.Add(new List<State>() { State.connected, State.differentialPreAlarm, State.maxPrealarm, State.maxOnlyAlarmThreshold });
			pairList.Add(
				new List<State>() { State.connected, State.differentialPreAlarm, State.maxPrealarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });
			pairList.Add(new List<State>() { State.connected, State.differentialPreAlarm, State.maxPrealarm, State.alternativeAlarmThreshold });

			pairList.Add(new List<State>() { State.connected, State.preAlarm, State.alternativeAlarmThreshold });
			pairList.Add(new List<State>() { State.connected, State.differentialPreAlarm, State.alternativeAlarmThreshold });
			pairList.Add(new List<State>() { State.connected, State.differentialPreAlarm, State.maxOnlyAlarmThreshold });
			pairList.Add(
				new List<State>() { State.connected, State.differentialPreAlarm, State.maxOnlyAlarmThreshold, State.alternativeAlarmThreshold });

			var baseList = base.GetPossiblePairState();
			var tempState = new List<State>();
			tempState.Add(State.maximum);
			tempState.Add(State.high);
			tempState.Add(State.medium);
			tempState.Add(State.low);
			tempState.Add(State.minimum);
			foreach (List<State> pair in baseList)
			{
				if (!pair.Contains(State.maxPrealarm) && !pair.Contains(State.maxAlarm) && !pair.Any(x => tempState.Contains(x)))
				{
					pairList.Add(pair);
				}
			}

			Console.WriteLine(this.ElemType.ToString() + " " + pairList.Count.ToString());

			return pairList;
		}
		#endregion //GetPossibleStatesGroups

		#region DoCommand
		/// <summary>
		/// A null order, or a kind not listed here, is ignored. Each handled kind sends one zone
		/// command, and the order text is used in error logs.
		/// </summary>
		internal override void DoCommand(Order order)
		{
			if (order != null)
			{
				switch (order.Kind)
				{
					case OrderKind.blockElement:
						{
							this.SetZoneCommand(ZoneCommand.DisableZone, order.ToString());
							break;
						}
					case OrderKind.unblockElement:
						{
							this.SetZoneCommand(ZoneCommand.EnableZone, order.ToString());
							break;
						}
					case OrderKind.selectAlternativeTreshold:
						{
							this.SetZoneCommand(ZoneCommand.SelectAlternativeTreshold, order.ToString());
							break;
						}
					case OrderKind.selectNormalTreshold:
						{
							this.SetZoneCommand(ZoneCommand.SelectNormalTreshold, order.ToString());
							break;
						}
					case OrderKind.disableMaxOnly:
						{
							this.SetZoneCommand(ZoneCommand.DisableMaxOnly, order.ToString());
							break;
						}
					case OrderKind.enableMaxOnly:
						{
							this.SetZoneCommand(ZoneCommand.EnableMaxOnly, order.ToString());
							break;
						}
				}
			}
		}
		#endregion //DoCommand

		#endregion Testing

		#region Sort

		/// <summary>
		/// Returns 0 for equal and 1 for different. The lists differ when the other list is null,
		/// the counts differ, or any pair at the same index compares unequal. If this zone's own
		/// list is null, it reports equal.
		/// </summary>
		private int CompareMeasure(List<MeasureSettings> newList)
		{
			int inReturn = 0;
			if (MeasureSettings != null)
			{
				if (newList == null || newList.Count != MeasureSettings.Count)
					return 1;
				for (int i = 0; i < MeasureSettings.Count; i++)
					if (MeasureSettings[i].CompareTo(newList[i]) != 0)
						return 1;
			}

			return inReturn;
		}

		/// <summary>
		/// Returns 1 as soon as element type, parent, number or settings differ. Otherwise, and for
		/// objects that are not zones, the base comparison decides.
		/// </summary>
		public override int CompareTo(object obj)
		{
			if (obj is ListecZone app)
			{
				if (app.ElemType != ElemType
					|| app.ParentId != ParentId
					|| app.Nb != Nb
					|| this.CompareMeasure(app.MeasureSettings) != 0)
				{
					return 1;
				}
			}
			return base.CompareTo(obj);
		}

		/// <summary>
		/// Adopts the other object's measurement list and settings list by reference, so both
		/// objects then share the same list instances.
		/// </summary>
		public void SetMeasureChanged(AppObject appObjectWithAcualValue)
		{
			if (appObjectWithAcualValue is IMeasurment app)
			{
				this.ActualMeasureData = app.ActualMeasureData;
				this.MeasureSettings = app.MeasureSettings;
			}
		}

		/// <summary>
		/// State.unknown means no temperature level has been computed yet. State.connected is used
		/// afterwards to mean "evaluated before, but no level currently held".
		/// </summary>
		[XmlIgnore()]
		[IgnorePropertyOnComparasion()]
		public State CurrentTemperatureState { get; set; }

		#endregion Sort

		public override bool SetState(State state, int val)
		{
			// A reset of State.unknown to 0 first clears whichever temperature level is active.
			if (state == State.unknown && val == 0)
				if (CurrentTemperatureState != State.unknown)
				{
					base.SetState(CurrentTemperatureState, 0);
					// Preventing to toggle back temperature log when zone becomes disconnected. For example, zone "was" in high state and disconnected, after reconnectio it should resume in same state. State.unknown is the one when state is not saved and zone is fresh.
					// Yet connected is added, when temperature will be read - it will resume normally with starting log.
					CurrentTemperatureState = State.connected;
				}

			return base.SetState(state, val);
		}

		/// <summary>
		/// Recomputed on every access: only ListecTemperatureSettings whose InUse flag is set.
		/// </summary>
		[XmlIgnore()]
		[IgnorePropertyOnComparasion()]
		private List<MeasureSettings> MeasureSettingsInUse => MeasureSettings.Where(x =>
			(x is ListecTemperatureSettings a) && a.InUse).ToList();

		/// <summary>
		/// One possible damage, sourced from the device status.
		/// </summary>
		[XmlIgnore()]
		[IgnorePropertyOnComparasion()]
		public List<ListecPossibleDamage> PossibleDamages
		{
			get
			{
				var res = new List<ListecPossibleDamage>
				{
					{new ListecPossibleDamage(12,"Zone damage",ListecDamageStatusSource.DeviceStatus) }
				};
				return res;
			}
		}

		/// <summary>
		/// Trouble cache, created when needed.
		/// </summary>
		[XmlIgnore()]
		[IgnorePropertyOnComparasion()]
		public BaseTroubleCache troubleCahe
		{
			get
			{
				if (_troubleCahe == null)
					_troubleCahe = ListecTools.GenerateTroubleCache(this);
				return _troubleCahe;
			}
		}

		private BaseTroubleCache _troubleCahe;

		/// <summary>
		/// The log type depends on the new level and, for low, medium and high, on the previous
		/// one. For example, medium reached from low gives NormalToMinimum, and medium from
		/// anything else gives NormalToHigh. Any other target, maximum included, gives
		/// ZoneAlarmTemperatureStateUnknown.
		/// </summary>
		private DeviceLog GetTemperatureStateChangedLog(State stateFrom, State stateTo)
		{
			LogType logType;
			string logDescription;

			switch (stateTo)
			{
				case State.minimum:
					logType = LogType.ZoneAlarmTemperatureStateLow;
					logDescription = Log.GetTypeDescription(logType);
					break;
				case State.low:
					if (stateFrom == State.minimum)
					{
						logType = LogType.ZoneAlarmTemperatureStateMinimumToLow;
						logDescription = Log.GetTypeDescription(logType);
					}
					else
					{
						logType = LogType.ZoneAlarmTemperatureStateMinimum;
						logDescription = Log.GetTypeDescription(logType);
					}
					break;
				case State.medium:
					if (stateFrom == State.low)
					{
						logType = LogType.ZoneAlarmTemperatureStateNormalToMinimum;
						logDescription = Log.GetTypeDescription(logType);
					}
					else
					{
						logType = LogType.ZoneAlarmTemperatureStateNormalToHigh;
						logDescription = Log.GetTypeDescription(logType);
					}
					break;
				case State.high:
					if (stateFrom == State.medium)
					{
						logType = LogType.ZoneAlarmTemperatureStateHigh;
						logDescription = Log.GetTypeDescription(logType);
					}
					else
					{
						logType = LogType.ZoneAlarmTemperatureStateNormal;
						logDescription = Log.GetTypeDescription(logType);
					}
					break;
				default:
					logType = LogType.ZoneAlarmTemperatureStateUnknown;
					logDescription = Log.GetTypeDescription(logType);
					break;
			}

			return new DeviceLog(logType, this, Name, logDescription, DateTime.Now);
		}

		/// <summary>
		/// The checks run from the bottom band up, and each uses Any over all matching in-use
		/// settings, so the lowest band hit by any entry wins. With Min 5, Low 10, High 30 and Max
		/// 40: 3 gives minimum, 5 gives low, 30 gives medium, 35 gives high, and 41 gives maximum.
		/// </summary>
		private State GetTemperatureState(double value, bool alter)
		{
			// state list is [0 maximum][1 high][2 medium][3 low][4 minimum]

			// minimum state - value is smaller than `x.min` setting
			if (MeasureSettingsInUse.Any(x => value < x.Min && x is ListecTemperatureSettings m && m.Type == ListecTemperatureType.ZoneMeanTemperature && m.IsAlternative == alter))
			{
				return State.minimum;
			}

			// low state - if value are smaller `x.low` setting
			if (MeasureSettingsInUse.Any(x => value < x.Low && x is ListecTemperatureSettings m && m.Type == ListecTemperatureType.ZoneMeanTemperature && m.IsAlternative == alter))
			{
				return State.low;
			}

			// medium state - if value is smaller or equal to `x.high` setting
			// has to be after low check
			if (MeasureSettingsInUse.Any(x => value <= x.High && x is ListecTemperatureSettings m && m.Type == ListecTemperatureType.ZoneMeanTemperature && m.IsAlternative == alter))
			{
				return State.medium;
			}

			// high state - value is smaller or equal `x.max` setting
			if (MeasureSettingsInUse.Any(x => value <= x.Max && x is ListecTemperatureSettings m && m.Type == ListecTemperatureType.ZoneMeanTemperature && m.IsAlternative == alter))
			{
				return State.high;
			}

			// otherwise maximum state
			return State.maximum;
		}

		/// <summary>
		/// Returns null when settings are absent or TemperatureSettingsEnabled is off. For the mean
		/// temperature, the first entry matching the requested threshold set is used; other types
		/// ignore the alternative flag.
		/// </summary>
		private ListecTemperatureSettings getMeasureSettings(ListecTemperatureType type, bool alter)
		{
			ListecTemperatureSettings res = null;
			if (this.MeasureSettings != null && TemperatureSettingsEnabled)
			{
				if (type == ListecTemperatureType.ZoneMeanTemperature)
				{
					var settings = this.MeasureSettings.Where(x =>
						(x is ListecTemperatureSettings m) && m.Type == type && m.IsAlternative == alter).FirstOrDefault();
					if (settings is ListecTemperatureSettings s)
					{
						res = s;
					}
				}
				else
				{
					var settings = this.MeasureSettings.Where(x =>
						(x is ListecTemperatureSettings m) && m.Type == type).FirstOrDefault();
					if (settings is ListecTemperatureSettings s)
					{
						res = s;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Adds or updates the measurement and sets the temperature alarm states from the zone's temperature settings.
		/// </summary>
		public bool AddOrUpdateMeasure(MeasureResult data)
		{
			try
			{
				if (this.ActualMeasureData == null)
				{
					this.ActualMeasureData = new List<MeasureResult>();
				}

				// The active threshold set is read from the kernel state, so limits follow the
				// last ZONE_STATUS sync.
				bool alter = HasActive(State.alternativeAlarmThreshold);

				MeasureResult mRes = this.ActualMeasureData.Where(x => (x is ListecMeasureResult) && (x as ListecMeasureResult).IsSimilar(data)).FirstOrDefault();
				if (mRes != null)
				{
					if (mRes is ListecMeasureResult lData)
					{
						// there are limit temperatures, so update them in aso if they are changing
						if (lData.TemperatureType == ListecTemperatureType.ZoneMeanTemperature && TemperatureSettingsEnabled)
						{
							mRes.Settings = this.getMeasureSettings(lData.TemperatureType, alter);
						}
						else
						{
							// if list of measurements does not contain temperature settings (and therefore does not allow temperature warnings and alarms) remove all temperature settings from ZONE
							mRes.Settings = null;
						}
					}
					mRes.Value = data.Value;
				}
				else
				{
					if (data is ListecMeasureResult ldata)
					{
						// there are limit temperatures, so update them in aso if they are changing
						if (ldata.TemperatureType == ListecTemperatureType.ZoneMeanTemperature && TemperatureSettingsEnabled)
						{
							data.Settings = this.getMeasureSettings(ldata.TemperatureType, alter);
						}
						else
						{
							// if list of measurements does not contain temperature settings (and therefore does not allow temperature warnings and alarms) remove all temperature settings from ZONE
							data.Settings = null;
						}
					}
					this.ActualMeasureData.Add(data);
				}

				if (data is ListecMeasureResult a)
				{
					if (a.TemperatureType == ListecTemperatureType.ZoneMeanTemperature)
					{
						// set temperature alarms states

						if (MeasureSettingsInUse != null && TemperatureSettingsEnabled && MeasureSettingsInUse.Any(x => x is ListecTemperatureSettings m && m.Type == ListecTemperatureType.ZoneMeanTemperature && m.IsAlternative == alter))
						{
							if (MeasureSettingsInUse.Count > 0)
							{
								// default value if State was unknown, only for the first time
								if (CurrentTemperatureState == State.unknown)
								{
									// Seeding the level from the first reading means no change log
									// is written for it. The kernel state is still set further
									// down.
									CurrentTemperatureState = this.GetTemperatureState(data.Value, alter);
								}

								// get state based on newly acquired values
								var newState = this.GetTemperatureState(data.Value, alter);

								// log all alarm temperature state changes
								if (CurrentTemperatureState != newState)
								{
									// remove last state if there was one
									SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, CurrentTemperatureState, false);

									// add new Log about state change
									SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(GetTemperatureStateChangedLog(CurrentTemperatureState, newState));

									// store new state as Current
									CurrentTemperatureState = newState;
								}

								// Re-asserts the level in the kernel when it is not active, for
								// example right after seeding or after a reset cleared it.
								if (!HasActive(CurrentTemperatureState))
								{
									SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, CurrentTemperatureState, true);
								}
							}
						}
						else if (TemperatureSettingsEnabled && CurrentTemperatureState != State.unknown && HasActive(CurrentTemperatureState))
						{
							// remove last state if there was one
							SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, CurrentTemperatureState, false);

							// store new state
							CurrentTemperatureState = State.connected;
						}
					}
				}
				return true;
			}
			catch (Exception sqlEx)
			{
				// On failure, all measurements are discarded and the method reports false.
				this.ActualMeasureData = new List<MeasureResult>();
				Utilities.LogsTools.AddErrorToFileWithInnerExceptions("AddOrUpdateMeasure Listec " + this.ElemType.ToString(), sqlEx);
			}
			return false;
		}
	}

}
