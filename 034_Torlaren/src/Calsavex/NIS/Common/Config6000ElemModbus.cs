/*
 * Computes Modbus addressing for configuration elements. Each static factory takes an element
 * number and returns a slave unit id and register addresses for the main, damage, block and test
 * reads. Zones, central modules, line elements, outputs, lines and inputs each use their own slave
 * ids and register bases. Fields that a factory does not set stay 0, and CreateModbusForLine can
 * return null.
 */
using System;
using Torlaren.Integrations.Polon.P6000;
using Torlaren.Integrations.Polon.Common;
namespace Calsavex.NIS.Common
{
	public class Config6000ElemModbus
	{
		public byte SlaveUnitId { get; set; }
		public byte ExtendSlaveUnitId { get; set; }
		public ushort RegisterAddress { get; set; }
		public ushort DamageRegisterAddress { get; set; }
		public ushort BlockRegisterAddress { get; set; }
		public ushort TestRegisterAddress { get; set; }

		public Config6000ElemModbus()
		{
		}

		/// <summary>
		/// nb is a 1-based zone number, split into blocks of 24750 for slave units 7 to 10. The
		/// register is the offset inside the block, and the damage register is that offset plus
		/// 32768. For nb 30000 this gives slave 8, register 5249 and damage 38017. Above 99000 no
		/// branch matches, so every field stays 0.
		/// </summary>
		public static Config6000ElemModbus CreateModbusForZone(int nb)
		{
			Config6000ElemModbus ReturnObj = new Config6000ElemModbus();
			if (nb <= 24750)
			{
				ReturnObj.SlaveUnitId = 7;
				ReturnObj.RegisterAddress = (ushort)((nb - 1) * 1);
				ReturnObj.DamageRegisterAddress = (ushort)(32768 + (nb - 1));
			}
			else if (nb > 24750 && nb <= 49500)
			{
				ReturnObj.SlaveUnitId = 8;
				ReturnObj.RegisterAddress = (ushort)((nb - 1 - 24750) * 1);
				ReturnObj.DamageRegisterAddress = (ushort)(32768 + (nb - 1 - 24750));
			}
			else if (nb > 49500 && nb <= 74250)
			{
				ReturnObj.SlaveUnitId = 9;
				ReturnObj.RegisterAddress = (ushort)((nb - 1 - 49500) * 1);
				ReturnObj.DamageRegisterAddress = (ushort)(32768 + (nb - 1 - 49500));
			}
			else if (nb > 74250 && nb <= 99000)
			{
				ReturnObj.SlaveUnitId = 10;
				ReturnObj.RegisterAddress = (ushort)((nb - 1 - 74250) * 1);
				ReturnObj.DamageRegisterAddress = (ushort)(32768 + (nb - 1 - 74250));
			}

			return ReturnObj;
		}

		/// <summary>
		/// Passes the ToString text of the type to the string overload, so that text must equal one
		/// of its case labels.
		/// </summary>
		public static Config6000ElemModbus CreateModbusForCentralModule(setupSystemModule module)
		{
			return CreateModbusForCentralModule(module.type.ToString(), (int)module.nr);

		}

		public static Config6000ElemModbus XMLCreateModbusForCentralModule(XmlPolonModule module)
		{
			return CreateModbusForCentralModule(module.ModuleType, Convert.ToInt32(module.ModuleNumber));
		}
		/// <summary>
		/// Every central module uses slave 17 and one register for both main and damage reads. That
		/// register is a base for the type plus nb - 1: type "80" with nb 3 gives 20482. An unknown
		/// type leaves the register at 0.
		/// </summary>
		public static Config6000ElemModbus CreateModbusForCentralModule(string moduleType, int nb)
		{
			Config6000ElemModbus ReturnObj = new Config6000ElemModbus();
			ReturnObj.SlaveUnitId = 17;

			//центральные блоки - 100, 101, 102, 103,
			//блок цент.сигнализации - 74, 75, 
			//блоки исполнительные 64 - 65, 79 - 74, 177

			//зона 16384-17408 - 
			//выход 20224-22272
			//вход 32768-33792
			//блок цент.сигнализации 18432-19456
			//блоки исполнительные 45312-46336
			//масштабные коэф 4096-5120 

			ushort register = 0;
			// Bases within a group are 256 apart, so a number above 256 reaches the next type's
			// range.
			switch (moduleType)
			{
				//нулевые регистры - масштабный коэфициент
				case "16": register = (ushort)(4096 + nb - 1); break;
				case "17": register = (ushort)(4352 + nb - 1); break;
				case "18": register = (ushort)(4608 + nb - 1); break;

				//регистры зоны - 16384-17408
				case "64": register = (ushort)(16384 + nb - 1); break;
				case "65": register = (ushort)(16640 + nb - 1); break;

				//регистры выходов - 20224-22272
				case "79": register = (ushort)(20224 + nb - 1); break;
				case "80": register = (ushort)(20480 + nb - 1); break;
				case "81": register = (ushort)(20736 + nb - 1); break;
				case "82": register = (ushort)(20992 + nb - 1); break;
				case "83": register = (ushort)(21248 + nb - 1); break;

				//регистры входов 32768-33792
				case "128": register = (ushort)(32768 + nb - 1); break;

				//регистр массива входов
				case "177": register = (ushort)(45312 + nb - 1); break;

				//регистры блоков цент. сигнализации - 18432-19456
				case "74": register = (ushort)(18944 + nb - 1); break;
				case "75": register = (ushort)(18432 + nb - 1); break;


			}

			ReturnObj.RegisterAddress = register;
			ReturnObj.DamageRegisterAddress = register;
			return ReturnObj;
		}
		public static Config6000ElemModbus CreateModbusForLinearElement(int line, int nb)
		{
			int zone = (line - 1) % 100;
			byte slaveUnitNb = (byte)((line / 100) + 3);
			if (line <= 100)
				slaveUnitNb = 3;
			else if (line > 100 && line <= 200)
				slaveUnitNb = 4;
			else if (line > 200 && line <= 300)
				slaveUnitNb = 5;
			else
				slaveUnitNb = 6;


			return new Config6000ElemModbus()
			{
				RegisterAddress = (ushort)(512 * zone + (nb - 1)),
				DamageRegisterAddress = (ushort)(256 + 512 * zone + (nb - 1)),
				BlockRegisterAddress = (ushort)(512 * zone + (nb - 1)),
				TestRegisterAddress = (ushort)(256 + 512 * zone + (nb - 1)),
				SlaveUnitId = slaveUnitNb,
				ExtendSlaveUnitId = (byte)(slaveUnitNb + 18)
			};
		}
		public static Config6000ElemModbus CreateModbusForOutput(int nb, int outputId)
		{//выходы собираются в странном формате, тут это проверяется и привязывается к регистру из задания
			byte slaveUnitNumber = 0;
			if (outputId <= 32000)
				slaveUnitNumber = 11;
			else if (outputId > 32000 && outputId <= 64000)
				slaveUnitNumber = 12;
			Config6000ElemModbus ReturnObj = null;
			// Ids 32001–64000 go to slave 12 with 32000 subtracted. For example, 32005 gives
			// register 5, damage and test 32773, and extended slave 26.
			if (slaveUnitNumber == 12)
				ReturnObj = new Config6000ElemModbus()
				{
					SlaveUnitId = slaveUnitNumber
						,
					ExtendSlaveUnitId = (byte)(slaveUnitNumber + 14),
					RegisterAddress = (ushort)((outputId) - (((slaveUnitNumber - 11) * 32000))),
					DamageRegisterAddress = (ushort)((32768) + (outputId) - (((slaveUnitNumber - 11) * 32000))),
					BlockRegisterAddress = (ushort)((outputId) - (((slaveUnitNumber - 11) * 32000))),
					TestRegisterAddress = (ushort)((32768) + (outputId) - (((slaveUnitNumber - 11) * 32000))),
				};
			else
			{
				// For slave 11 (ids up to 32000) the subtracted term is zero, so the register is
				// the id itself: 100 gives 100 and damage 32868.
				ReturnObj = new Config6000ElemModbus()
				{
					SlaveUnitId = slaveUnitNumber
						,
					ExtendSlaveUnitId = (byte)(slaveUnitNumber + 14),
					RegisterAddress = (ushort)((outputId) - (((slaveUnitNumber - 11) * 32001))),
					DamageRegisterAddress = (ushort)((32768) + (outputId) - (((slaveUnitNumber - 11) * 32001))),
					BlockRegisterAddress = (ushort)((outputId) - (((slaveUnitNumber - 11) * 32001))),
					TestRegisterAddress = (ushort)((32768) + (outputId) - (((slaveUnitNumber - 11) * 32001))),
				};
			}
			return ReturnObj;
		}
		/// <summary>
		/// All lines use slave 2. Type 0 sets damage 512 and block 3073 above lineNb - 1 and leaves
		/// test at 0. Type 1 uses bases 1024, 2048, 4096 and 5120. Any other type returns null.
		/// </summary>
		public static Config6000ElemModbus CreateModbusForLine(int lineNb, int type)
		{
			byte slaveUnitNb = 2;
			Config6000ElemModbus ReturnObj = null;
			if (type == 0)
			{
				ReturnObj = new Config6000ElemModbus()
				{
					SlaveUnitId = slaveUnitNb,
					RegisterAddress = (ushort)(((lineNb) - 1) * 1),
					DamageRegisterAddress = (ushort)((512) + ((lineNb - 1) * 1)),
					ExtendSlaveUnitId = 0,
					BlockRegisterAddress = (ushort)((3073) + ((lineNb - 1) * 1))
				};
			}
			else if (type == 1)
			{
				ReturnObj = new Config6000ElemModbus()
				{
					SlaveUnitId = slaveUnitNb,
					RegisterAddress = lineNb < 792 ? (ushort)((1024) + ((lineNb - 1) * 1)) : (ushort)(1024 + (lineNb)),
					DamageRegisterAddress = lineNb < 792 ? (ushort)((2048) + ((lineNb - 1) * 1)) : (ushort)(2048 + (lineNb)),
					ExtendSlaveUnitId = 0,
					BlockRegisterAddress = lineNb < 792 ? (ushort)((4096) + ((lineNb - 1) * 1)) : (ushort)(4096 + (lineNb)),
					TestRegisterAddress = lineNb < 792 ? (ushort)((5120) + ((lineNb - 1) * 1)) : (ushort)(5120 + (lineNb)),
				};
			}

			return ReturnObj;
		}
		/// <summary>
		/// Follows the output scheme with slaves 13 and 14 and extended slaves 27 and 28. For
		/// example, inputId 40000 gives slave 14, register 8000, and damage and test 40768.
		/// </summary>
		public static Config6000ElemModbus CreateModbusForInput(int nb, int inputId)
		{
			//почему-то для входов устройств адресация 1-32000 или 1- 29999 в разных режимах
			byte slaveUnitNumber = 0;
			if (inputId <= 32000)
				slaveUnitNumber = 13;
			else if (inputId > 32000 && inputId <= 64000)
				slaveUnitNumber = 14;

			Config6000ElemModbus ReturnObj = null;
			if (slaveUnitNumber == 14)
				ReturnObj = new Config6000ElemModbus()
				{
					SlaveUnitId = slaveUnitNumber,
					RegisterAddress = (ushort)((inputId) - (((slaveUnitNumber - 13) * 32000))),
					DamageRegisterAddress = (ushort)((32768) + (inputId) - (((slaveUnitNumber - 13) * 32000))),
					ExtendSlaveUnitId = (byte)(slaveUnitNumber + 14),
					BlockRegisterAddress = (ushort)((inputId) - (((slaveUnitNumber - 13) * 32000))),
					TestRegisterAddress = (ushort)((32768) + (inputId) - (((slaveUnitNumber - 13) * 32000))),
				};
			else
			{
				ReturnObj = new Config6000ElemModbus()
				{
					SlaveUnitId = slaveUnitNumber,
					RegisterAddress = (ushort)((inputId) - (((slaveUnitNumber - 13) * 32001))),
					DamageRegisterAddress = (ushort)((32768) + (inputId) - (((slaveUnitNumber - 13) * 32001))),
					ExtendSlaveUnitId = (byte)(slaveUnitNumber + 14),
					BlockRegisterAddress = (ushort)((inputId) - (((slaveUnitNumber - 13) * 32001))),
					TestRegisterAddress = (ushort)((32768) + (inputId) - (((slaveUnitNumber - 13) * 32001))),
				};
			}
			return ReturnObj;
		}
	}
}
