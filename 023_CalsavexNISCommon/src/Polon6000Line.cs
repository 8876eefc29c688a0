/*
 * Holds what every Polon 6000 line shares: identifying numbers, Modbus register addresses and the
 * conversion of raw register words into element states and logs. SetDataOnElement takes one
 * register read at a time. The element-state register drives the connection, bypass, test and
 * alarm states. The fault register drives the damage state and its descriptions, but only while
 * the line is connected. A line's identity is the pair of LineType and LineNumber, and subclasses
 * set LineType in their constructors; DoCommand carries out orders only when the license allows
 * Polon control.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;
using Utilities;
using Res = Translation.dictionary;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Базовый класс для всех полоновских линий 6000 серии
    /// </summary>
    [System.Serializable]
    public class Polon6000Line : Polon6000BaseLinearElement
    {
        public override bool SetDataOnElement(int[] data, Torlaren.Integrations.Polon.Common.Polon6000RegisterType regType)
        {
            // Stays false only when an exception is caught, so true means the read was handled or
            // was of a register kind with no branch below.
            bool ret = false;
            try
            {
                if (regType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.ElementState)
                {
                    // Only the first word of data is decoded; an empty array throws here, is
                    // caught below and makes the method return false.
                    ElementState elementState = new Torlaren.Integrations.Polon.Common.ElementState((ushort)data[0]);
                    //если встал из полоновского состояния в состояние отсутствия коннекта
                    if (this.IsConnected != elementState.ElementExist)
                    {
                        // The connection is synced first because the bypass, test and alarm flags
                        // below are applied only while IsConnected holds.
                        SetConnectedState(elementState.ElementExist);
                    }

                    if (this.IsConnected)
                    {
                        // Captured before the test flag is applied, so the alarm-end log below can
                        // tell whether the alarm began under test.
                        bool wasInTest = this.IsInTest;
                        // Each call passes one flag from the register together with the log type
                        // and translated text for the state going on and for it going off.
                        this.SetElementStateAndLog(NIS.Common.State.bypass, elementState.Bypass, LogType.Bypass_State_Set, Res.Instance["Blocked"], LogType.Bypass_State_Removed, Res.Instance["Unblocked"]);
                        this.SetElementStateAndLog(NIS.Common.State.test, elementState.Test, LogType.Testing_Of_Device_Runned, Res.Instance["Test"], LogType.Testing_Of_Device_Stopped,Log.GetTypeDescription(LogType.Testing_Of_Device_Stopped));
                        // IsInTest is read after the test flag has just been applied, so an alarm
                        // in the same read as test start is already logged as a test alarm. The
                        // end of an alarm follows the test state from before this read.
                        this.SetElementStateAndLog(NIS.Common.State.alarm, elementState.Alarm, this.IsInTest? LogType.Test_Alarm_Device_Occurred: LogType.Fire_Alarm_Device_Occurred, this.IsInTest?Res.Instance["Test alarm"] : Res.Instance["Fire alarm"], wasInTest ? LogType.Test_Alarm_Device_and_Reset : LogType.Fire_Alarm_Device_Reset, wasInTest ? Res.Instance["End of test alarm"] : Res.Instance["End of fire alarm"]);
                   }
                }
                else if (regType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.ElementFault)
                {
                    if (this.IsConnected)
                    {
                        // Any positive fault word means damage; the kernel is called only when
                        // this differs from the current damage state, so repeated reads of the
                        // same fault do not set it again.
                        if (this.HasActive(NIS.Common.State.damage)!=(data[0] > 0))
                            Kernel.Instance.SetState(this, NIS.Common.State.damage, (data[0] > 0));

                        // Runs on every fault read while connected, even when the damage state did
                        // not change, so the descriptions follow each new fault value.
                        UpdateDamageDescription(data[0]);
                    }

                }

                // Reached for any register kind, including TestState and BlockState, which have no
                // branch above.
                ret = true;
            }
            catch (Exception ex)
            {
                // Each error is written twice, once with the element name and once without, and
                // each message names the register address that belongs to the failing register
                // kind.
                if (regType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.ElementState)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex, this.Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.RegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex);
                }
                if (regType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.ElementFault)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex, this.Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.DamageRegisterAddress.ToString() + " slaveUnit:" + this.SlaveUnitId.ToString(), ex);
                }
                // TestState and BlockState messages name ExtendSlaveUnitId instead of SlaveUnitId.
                if (regType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.TestState)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.TestRegisterAddress.ToString() + " slaveUnit:" + this.ExtendSlaveUnitId.ToString(), ex, this.Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.TestRegisterAddress.ToString() + " slaveUnit:" + this.ExtendSlaveUnitId.ToString(), ex);
                }
                if (regType == Torlaren.Integrations.Polon.Common.Polon6000RegisterType.BlockState)
                {
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.BlockRegisterAddress.ToString() + " slaveUnit:" + this.ExtendSlaveUnitId.ToString(), ex, this.Name, false);
                    Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Polon6000 setData on RegisterAdress:" + this.BlockRegisterAddress.ToString() + " slaveUnit:" + this.ExtendSlaveUnitId.ToString(),ex);
                }
            }
            return ret;
        }

        public Polon6000Line()
        {

        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Lines compare by type and number; any other object falls back to the base
            // comparison.
            Polon6000Line line = objectToCompare as Polon6000Line;
            if (line != null)
            {
                //идентификатор - может быть одинаковым только у линий одного типа
                if (line.LineType == LineType)
                {
                    return line.LineNumber == LineNumber;
                }
                return false;
            }
            return base.IsTheSame(objectToCompare);
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            Polon6000Line polon6000Line = anotherAppObject as Polon6000Line;
            // Nothing is copied when the source is not a Polon 6000 line.
            if (polon6000Line != null)
            {
                base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
                this.LineNumber = polon6000Line.LineNumber;
                this.Nb= polon6000Line.Nb;
                this.Type = polon6000Line.Type;
                this.LoopNb = polon6000Line.LoopNb;
                this.ZoneNb = polon6000Line.ZoneNb;
                this.ExtendSlaveUnitId = polon6000Line.ExtendSlaveUnitId;
                this.BlockRegisterAddress = polon6000Line.BlockRegisterAddress;
                this.TestRegisterAddress = polon6000Line.TestRegisterAddress;
                this.SerialNumber = polon6000Line.SerialNumber;
                this.ModuleNumber = polon6000Line.ModuleNumber;
                // LineType travels with the copy even though it is not part of the XML form.
                this.LineType = polon6000Line.LineType;
                this.Description = polon6000Line.Description;
                this.DeviceType = polon6000Line.DeviceType;
                this.SlaveUnitId = polon6000Line.SlaveUnitId;
                this.RegisterAddress = polon6000Line.RegisterAddress;
                this.DamageRegisterAddress = polon6000Line.DamageRegisterAddress;
                this.ConfigurationDescription = polon6000Line.ConfigurationDescription;

            }
        }

        /// <summary>
        /// Номер линии
        /// </summary>
        public int LineNumber { get; set; }

        public long ModuleNumber { get; set; }

        /// <summary>
        /// Тип линии
        /// </summary>
        [XmlIgnore]
        public Polon6000LineType LineType { get; set; }

        /// <summary>
        /// Описание линии (может быть длинное)
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The module's Id goes to the base as the parent id, while ModuleNumber and LineNumber
        /// come from the module and the parameters.
        /// </summary>
        public Polon6000Line(Polon6000CentralModule module, Config6000ElemModbus ce6000modbus, Torlaren.Integrations.Polon.Common.BasePolonParameters param)
            : base(module.Id, param, ce6000modbus)
        {
            this.ModuleNumber = module.Nb;
            // Copies ParentId as it stands after the base constructor has run.
            this.LogicalParentID = this.ParentId;
            this.LineNumber = param.Line;
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Copies the base states into a new list, so overrides can add or remove entries
                // without touching the base result.
                List<State> states = new List<State>();
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                List<Logs.Enum.LogType> logTypes = new List<Logs.Enum.LogType>();
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }

        internal override void DoCommand(Order order)
        {
            // Without the Polon control license every order is ignored; kinds other than the four
            // below are ignored too.
            if (CurrentLicenseSetting.IsPolonControling)
            {
                switch (order.Kind)
                {
                    case OrderKind.blockElement:
                        this.Block();
                        break;
                    case OrderKind.unblockElement:
                        this.Unblock();
                        break;
                    case OrderKind.testOn:
                        this.TestOn();
                        break;
                    case OrderKind.testOff:
                        this.TestOff();
                        break;
                }
            }
        }

        public override Type TypeofParent
        {
            get
            {
                // Matches the constructor, which takes a Polon6000CentralModule as the owner.
                return typeof(Polon6000CentralModule);
            }
        }
    }
}
