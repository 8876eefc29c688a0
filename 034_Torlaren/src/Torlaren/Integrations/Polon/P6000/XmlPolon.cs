using System;
using System.Xml.Serialization;
using Calsavex.NIS.Common;

namespace Torlaren.Integrations.Polon.P6000
{
	/// <summary>
	/// Root of the setup export: the system tree plus its CRC text, stored as read.
	/// </summary>
	public class XmlPolonSetup
	{
		public XmlPolonSetup()
		{
		}
		[XmlElement("system")]
		public XmlPolonSystem xmlPolonSystem { get; set; }

		[XmlElement("crc")]
		public string CRC { get; set; }

	}

	[Serializable]
	public class XmlPolonBus
	{
		[XmlElement("topology")]
		public string Topology { get; set; }
	}

	/// <summary>
	/// Description returns an empty string instead of null when the element is absent; the
	/// _description field is the one that gets serialized.
	/// </summary>
	[XmlType("node")]
	public class XmlPolonNode
	{
		[XmlElement("id")]
		public int Id { get; set; }

		[XmlElement("description")]
		public string _description { get; set; }

		public string Description
		{
			get
			{
				if (_description != null)
				{
					return _description;
				}
				return "";
			}
			set { _description = value; }
		}
	}

	[XmlType("input")]
	public class XmlPolonInput
	{
		/// <summary>
		/// IOType is not in the XML; callers set it after loading.
		/// </summary>
		[XmlIgnore]
		public PolonIOType IOType { get; set; }

		[XmlElement("id")]
		public int Id { get; set; }

		[XmlElement("nr")]
		public int InputNumber { get; set; }


		[XmlElement("mode")]
		public string Mode { get; set; }

		[XmlElement("nc_mode")]
		public string INcMode { get; set; }

		[XmlElement("level")]
		public string AnalyseInputLevel { get; set; }

		[XmlElement("zone")]
		public int ZoneNumber { get; set; }

		[XmlElement("state_mode")]
		public string StateMode { get; set; }

		[XmlElement("on_control_delay_time")]
		public string OnControlDelayTime { get; set; }

		[XmlElement("off_control_delay_time")]
		public string OffControlDelayTime { get; set; }


		[XmlElement("output_id")]
		public string OutputId { get; set; }

		/// <summary>
		/// Mapped to XML, while Description is the null-safe reader. Both are public, so the
		/// serializer would also write Description as its own element.
		/// </summary>
		[XmlElement("description")]
		public string _description { get; set; }

		public string Description
		{
			get
			{
				if (_description != null)
				{
					return _description;
				}
				return "";
			}
			set { _description = value; }
		}

		[XmlElement("device_on_message")]
		public string DeviceOnMessage { get; set; }

		[XmlElement("device_damage_message")]
		public string DeviceDamageMessage { get; set; }

		/// <summary>
		/// ModbusConfiguration has no XML attribute, so the serializer also reads and writes it as
		/// an element.
		/// </summary>
		public Config6000ElemModbus ModbusConfiguration { get; set; }
	}

	[XmlType("output")]
	public class XmlPolonOutput
	{
		[XmlElement("id")]
		public int Id { get; set; }

		[XmlElement("nr")]
		public int LogicalOutputNumber { get; set; }

		[XmlElement("group")]
		public int GroupNumber { get; set; }

		[XmlElement("mode")]
		public string Mode { get; set; }

		[XmlElement("on_delay")]
		public string OnDelay { get; set; }

		[XmlElement("off_delay")]
		public string OffDelay { get; set; }

		[XmlElement("on_time")]
		public string OnTime { get; set; }

		[XmlElement("off_time")]
		public string OffTime { get; set; }

		[XmlElement("number_of_pulses")]
		public string NumberOfPulses { get; set; }

		[XmlElement("continuity_control")]
		public string ContinuityControl { get; set; }

		[XmlElement("fail_safe")]
		public string FailSafe { get; set; }

		[XmlElement("description")]
		public string _description { get; set; }

		public string Description
		{
			get
			{
				if (_description != null)
				{
					return _description;
				}
				return "";
			}
			set { _description = value; }
		}

		public Config6000ElemModbus ModbusConfiguration { get; set; }
	}

	/// <summary>
	/// Входы управления центрального блока
	/// </summary>
	public class XmlPolonModuleInput : XmlPolonInput
	{

	}

	/// <summary>
	/// Выходы управления центрального блока
	/// </summary>
	public class XmlPolonModuleOutput : XmlPolonOutput
	{

	}

	/// <summary>
	/// Вход линейного элемента
	/// </summary>
	public class XmlPolonLineElementInput : XmlPolonInput
	{

	}

	/// <summary>
	/// IgnisExtendModule is not null after either constructor; the check works because a new object
	/// starts with null.
	/// </summary>
	public class XmlPolonIgnisElementInput : XmlPolonLineElementInput
	{
		public string IgnisExtendModule { get; set; }

		public XmlPolonIgnisElementInput()
		{
			if (IgnisExtendModule == null)
				IgnisExtendModule = "";
		}

		/// <summary>
		/// Copy constructor; every base field must be listed here, because a field added to the
		/// base is otherwise dropped.
		/// </summary>
		public XmlPolonIgnisElementInput(XmlPolonLineElementInput inp)
		{
			IOType = inp.IOType;
			Id = inp.Id;
			InputNumber = inp.InputNumber;
			Mode = inp.Mode;
			INcMode = inp.INcMode;
			AnalyseInputLevel = inp.AnalyseInputLevel;
			ZoneNumber = inp.ZoneNumber;
			StateMode = inp.StateMode;
			OnControlDelayTime = inp.OnControlDelayTime;
			OffControlDelayTime = inp.OffControlDelayTime;
			OutputId = inp.OutputId;
			_description = inp._description;
			Description = inp.Description;
			DeviceOnMessage = inp.DeviceOnMessage;
			DeviceDamageMessage = inp.DeviceDamageMessage;
			ModbusConfiguration = inp.ModbusConfiguration;

			if (IgnisExtendModule == null)
				IgnisExtendModule = "";
		}

		/// <summary>
		/// Является ли вход функциональным 
		/// </summary>
		public bool IsFuncInput
		{
			get
			{
				// Inputs 1 to 14 are functional, 15 to 46 are message inputs and 47 and up are
				// extender masks. The three ranges do not overlap. Numbers 0 and below count as
				// functional but get no description.
				return InputNumber < 15;
			}
		}

		/// <summary>
		/// Является ли вход входом для формирования сообщения
		/// </summary>
		public bool IsMSGInput
		{
			get
			{
				return InputNumber >= 15 && InputNumber < 47;
			}
		}

		/// <summary>
		/// Является ли вход маской для формирования сообщения выхода расширителя
		/// </summary>
		public bool IsExtendModuleInput
		{
			get
			{
				return InputNumber >= 47;
			}
		}

		/// <summary>
		/// Возвращает описание типа входа
		/// </summary>
		/// <returns></returns>
		public string GetFuncDescription()
		{
			// Only functional numbers 1 to 14 get a text; any other number returns an empty
			// string.
			string descr = "";

			if (IsFuncInput)
			{
				//Fire1AlarmZone_1 - 01:Вход функциональный Fire 1 задержка отсчета Зона 1                     
				if (InputNumber == 1)
					descr = "Fire alarm first level - " + Polon6000InputOutputDescription.CountingDownDelayOnFirstZone;

				//Fire2AlarmZone_1 - 02:Вход функциональный Fire 2 задержка осчета после времени Зона 1
				else if (InputNumber == 2)
					descr = "Fire alarm second level - " + Polon6000InputOutputDescription.AfterTimeOnFirstZone;

				//Fire2AlarmZone_1 - 03:Вход функциональный Fire 2 начало пожаротушения Зона 1
				else if (InputNumber == 3)
					descr = "Fire alarm second level - " + Polon6000InputOutputDescription.StartExtinguishOnFirstZone;

				//Fire2AlarmZone_1 - 04:Вход функциональный Fire 2 пуск Зона 1
				else if (InputNumber == 4)
					descr = "Fire alarm second level - " + Polon6000InputOutputDescription.DischargeOnFirstZone;

				//Fire1AlarmZone_2 - 05:Вход функциональный Fire 1 задержка отсчета Зона 2
				else if (InputNumber == 5)
					descr = "Fire alarm first level - " + Polon6000InputOutputDescription.CountingDownDelayOnSecondZone;

				//Fire2AlarmZone_2 - 06:Вход функциональный Fire 2 задержка осчета после времени Зона 2
				else if (InputNumber == 6)
					descr = "Fire alarm second level - " + Polon6000InputOutputDescription.AfterTimeOnSecondZone;

				//Fire2AlarmZone_2 - 07:Вход функциональный Fire 2 начало пожаротушения Зона 2
				else if (InputNumber == 7)
					descr = "Fire alarm second level - " + Polon6000InputOutputDescription.StartExtinguishOnSecondZone;

				//Fire2AlarmZone_2 - 08:Вход функциональный Fire 2 пуск Зона 2
				else if (InputNumber == 8)
					descr = "Fire alarm second level - " + Polon6000InputOutputDescription.DischargeOnSecondZone;

				//09:Вход функциональный Разблокировка ручного сброса Зона 1
				else if (InputNumber == 9)
					descr = Polon6000InputOutputDescription.ManualControlFirstZone;

				//10:Вход функциональный Блокировка пожаротушения Зона 1
				else if (InputNumber == 10)
					descr = Polon6000InputOutputDescription.LockExtinguishFirstZone;

				//11:Вход функциональный Разблокировка ручного сброса Зона 2
				else if (InputNumber == 11)
					descr = Polon6000InputOutputDescription.ManualControlSecondZone;

				//12:Вход функциональный Блокировка пожаротушения Зона 2
				else if (InputNumber == 12)
					descr = Polon6000InputOutputDescription.LockExtinguishSecondZone;

				//13:Вход функциональный Включение задержки выключения
				else if (InputNumber == 13)
					descr = Polon6000InputOutputDescription.TurningOffDelay;

				//14:Вход функциональный Включение уровня доступа
				else if (InputNumber == 14)
					descr = Polon6000InputOutputDescription.TurningOnAccessLevel;
			}

			return descr;
		}
	}


	/// <summary>
	/// Выход управления линейного элемента
	/// </summary>
	public class XmlPolonLineElementOutput : XmlPolonOutput
	{

	}

	public class XmlPolonIgnisElementOutput : XmlPolonLineElementOutput
	{
		public XmlPolonIgnisElementOutput()
		{

		}

		/// <summary>
		/// Copy constructor; the ModbusConfiguration reference is shared with the source, not
		/// duplicated.
		/// </summary>
		public XmlPolonIgnisElementOutput(XmlPolonLineElementOutput outp)
		{
			ContinuityControl = outp.ContinuityControl;
			Description = outp.Description;
			FailSafe = outp.FailSafe;
			GroupNumber = outp.GroupNumber;
			Id = outp.Id;
			LogicalOutputNumber = outp.LogicalOutputNumber;
			ModbusConfiguration = outp.ModbusConfiguration;
			Mode = outp.Mode;
			NumberOfPulses = outp.NumberOfPulses;
			OffDelay = outp.OffDelay;
			OffTime = outp.OffTime;
			OnDelay = outp.OnDelay;
			OnTime = outp.OnTime;
			_description = outp._description;
		}
		
		/// <summary>
		/// Является ли выход функциональным
		/// </summary>
		public bool IsFuncOutput
		{
			get
			{
				// Outputs 6 and below count as functional, so 0 and negative numbers do too but
				// map to an empty description.
				return this.LogicalOutputNumber <= 6;
			}
		}

		/// <summary>
		/// Возвращает описание типа выхода
		/// </summary>
		/// <returns></returns>
		public string GetFuncDescription()
		{
			string descr = "";

			if (IsFuncOutput)
			{
				//101:Выход функциональный Оповещение о зоне первого пожаротушения
				if (LogicalOutputNumber == 1)
					descr = Polon6000InputOutputDescription.TurnOnExtinguishProcedureZoneFirst;

				//102:Выход функциональный Оповещение о зоне второго пожаротушения
				else if (LogicalOutputNumber == 2)
					descr = Polon6000InputOutputDescription.TurnOnExtinguishProcedureZoneSecond;

				//103:Выход функциональный Оповещение о блокировке первого пожаротушения
				else if (LogicalOutputNumber == 3)
					descr = Polon6000InputOutputDescription.TurnOnExtinguishLockZoneFirst;

				//104:Выход функциональный Оповещение о блокировке второго пожаротушения
				else if (LogicalOutputNumber == 4)
					descr = Polon6000InputOutputDescription.TurnOnExtinguishLockZoneSecond;

				//105:Выход функциональный Дистанционное подтверждение
				else if (LogicalOutputNumber == 5)
					descr = Polon6000InputOutputDescription.RemoteConfirmationIgnis;

				//106:Выход функциональный Дистанционное удаление пожарной тревоги
				else if (LogicalOutputNumber == 6)
					descr = Polon6000InputOutputDescription.RemoteAlarmErasingIgnis;
			}

			return descr;
		}
	}
}
