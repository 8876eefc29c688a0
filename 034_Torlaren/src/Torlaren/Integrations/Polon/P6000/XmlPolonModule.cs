using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calsavex.NIS.Common;

namespace Torlaren.Integrations.Polon.P6000
{
	/// <summary>
	/// Номер линии
	/// </summary>
	public class XmlPolonModuleLineNumber
	{
		[XmlElement("nr")]
		public int Number { get; set; }
	}

	/// <summary>
	/// Модуль центрального блока
	/// </summary>
	[XmlType("module")]
	public class XmlPolonModule
	{
		/// <summary>
		/// Lists start empty, so code can iterate them even when the XML omits them.
		/// </summary>
		public XmlPolonModule()
		{
			this.ModuleInputs = new List<XmlPolonModuleInput>();
			this.ModuleOutputs = new List<XmlPolonModuleOutput>();
			this.ModuleLineNumbers = new List<XmlPolonModuleLineNumber>();
		}

		/// <summary>
		/// Идентификатор
		/// </summary>
		[XmlElement("id")]
		public string Id { get; set; }

		/// <summary>
		/// Номер модуля 
		/// </summary>
		[XmlElement("nr")]
		public int ModuleNumber { get; set; }

		/// <summary>
		/// Узел
		/// </summary>
		[XmlElement("node")]
		public int Node { get; set; }

		/// <summary>
		/// Тип модуля
		/// </summary>
		[XmlElement("type")]
		public string ModuleType { get; set; }

		/// <summary>
		/// Задержка включения
		/// </summary>
		[XmlElement("lock_discharge")]
		public string LockDischarge { get; set; }

		/// <summary>
		/// Зарядный ток
		/// </summary>
		[XmlElement("charging_current")]
		public string ChargingCurrent { get; set; }


		#region PSO PARAMETRS
		/// <summary>
		/// PSO мастер блокировка
		/// </summary>
		[XmlElement("pso_master_block")]
		public int PSOMasterBlock { get; set; }

		/// <summary>
		/// PSO мастер подтверждения
		/// </summary>
		[XmlElement("pso_master_potw")]
		public int PSOMasterCommit { get; set; }

		/// <summary>
		/// PSO мастер логасания
		/// </summary>
		[XmlElement("pso_master_kas")]
		public int PSOMasterErase { get; set; }

		/// <summary>
		/// PSO старт фильтрации
		/// </summary>
		[XmlElement("pso_start_filtrowany")]
		public int PSOFilteringStart { get; set; }
		#endregion
		

		[XmlArray("lines")]
		[XmlArrayItem("line", typeof(XmlPolonModuleLineNumber))]
		public List<XmlPolonModuleLineNumber> ModuleLineNumbers { get; set; }

		[XmlArray("inputs")]
		[XmlArrayItem("input", typeof(XmlPolonModuleInput))]
		public List<XmlPolonModuleInput> ModuleInputs { get; set; }

		[XmlArray("outputs")]
		[XmlArrayItem("output", typeof(XmlPolonModuleOutput))]
		public List<XmlPolonModuleOutput> ModuleOutputs { get; set; }

		public Config6000ElemModbus ModbusConfiguration { get; set; }
	}

	/// <summary>
	/// Линейный элемент
	/// </summary>
	[XmlType("line_element")]
	public class XmlPolonLineElement
	{
		public XmlPolonLineElement()
		{
			LineElementInputs = new List<XmlPolonLineElementInput>();
			LineElementOutputs = new List<XmlPolonLineElementOutput>();
		}
		/// <summary>
		/// Идентификатор
		/// </summary>
		[XmlElement("id")]
		public string Id { get; set; }

		/// <summary>
		/// Номер линии
		/// </summary>
		[XmlElement("line")]
		public int LineNumber { get; set; }

		/// <summary>
		/// Номер элемента 
		/// </summary>
		[XmlElement("nr")]
		public int ElementNumber { get; set; }

		/// <summary>
		/// Серийный номер
		/// </summary>
		[XmlElement("serial_nr")]
		public string SerialNumber { get; set; }

		/// <summary>
		/// Описание
		/// </summary>
		[XmlElement("descript")]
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

		[XmlArray("inputs")]
		[XmlArrayItem("input", typeof(XmlPolonLineElementInput))]
		public List<XmlPolonLineElementInput> LineElementInputs { get; set; }

		[XmlArray("outputs")]
		[XmlArrayItem("output", typeof(XmlPolonLineElementOutput))]
		public List<XmlPolonLineElementOutput> LineElementOutputs { get; set; }

		#region MASK
		/// <summary>
		///Маска ожидаемой сигнализации (в активном состоянии ожидает сработки по всем входам типа "дополнительный номер линии элемента для сигнализации") 
		/// </summary>
		[XmlElement("mode_wz")]
		public string ModeWZ { get; set; }

		/// <summary>
		/// Режим блокировки пуска 
		/// </summary>
		[XmlElement("mode")]
		public string Mode { get; set; }

		/// <summary>
		/// Зона ПТ (для UCS)
		/// </summary>
		[XmlElement("zone")]
		public int ZoneNumber { get; set; }

		/// <summary>
		/// Группа вых. (для UCS)
		/// </summary>
		[XmlElement("group")]
		public string GroupOutputNumber { get; set; }

		/// <summary>
		/// Маска реакции на работу дистанционных пультов (для UCS)
		/// </summary>
		[XmlElement("mgl_mask")]
		public string MGL_MASK { get; set; }

		/// <summary>
		/// Маска реакции на работу  пультов ручного водозапуска (для UCS)
		/// </summary>
		[XmlElement("mpwd_mask")]
		public string MPWD_MASK { get; set; }

		/// <summary>
		/// Маска линий для зоны (для UCS)
		/// </summary>
		[XmlElement("mzs_mask")]
		public string MZS_MASK { get; set; }

		/// <summary>
		/// Маска входов для формирования сообщеиня(для UCS)
		/// </summary>
		[XmlElement("msg_mask")]
		public string MSG_MASK { get; set; }

		/// <summary>
		/// Маска вход-выход(для UCS)
		/// </summary>
		[XmlElement("io_mask")]
		public string IO_MASK { get; set; }
		#endregion

		#region Modbus

		public Config6000ElemModbus ModbusConfiguration { get; set; }

		#endregion

		/// <summary>
		/// Является ли модуль UCS-XXX
		/// </summary>
		/// <returns></returns>
		public bool IsUCSElement()
		{
			// The first two serial characters are read as a hex type code. A null serial or one
			// shorter than 2 characters throws, and so does non-hex text.
			bool res = false;

			if (Convert.ToInt32(SerialNumber.Substring(0, 2), 16) == 97)
			{
				res = true;
			}

			return res;
		}

		public bool IsIgnis2500Element()
		{
			bool res = false;

			if (Convert.ToInt32(SerialNumber.Substring(0, 2), 16) == 102)
			{
				res = true;
			}

			return res;
		}

		public bool IsPZB6000Element()
		{
			bool res = false;

			if (Convert.ToInt32(SerialNumber.Substring(0, 2), 16) == 103)
			{
				res = true;
			}

			return res;
		}

		/// <summary>
		/// Возвращает тип модуля как он принят в системе
		/// </summary>
		public string Type
		{
			// Unlike the Is methods, this returns an empty string for an empty or one-character
			// serial. A null serial still throws on the length check.
			get 
			{
				string type = "";
				if (SerialNumber != "" && SerialNumber.Length > 1)
				{
					type = SerialNumber.Substring(0, 2);
					type = Convert.ToInt32(type, 16).ToString();
				}
				return type;
			}
		}

		/// <summary>
		/// Returns the description, which is never null.
		/// </summary>
		public string ExpandedName()
		{
			return Description;
		}
	}
}
