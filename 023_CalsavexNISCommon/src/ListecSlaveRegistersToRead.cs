using System;
using Calsavex.NIS.Common.Listec;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Zestaw parametrów określających polecenie odczytu rejestrów
    /// 
    /// MSB = CommandTag = Id polecenia NIS
    /// LSB = slaveAddress = Id komponentu na RS
    /// 
    /// </summary>
    [Serializable]
    public class ListecSlaveRegistersToRead
    {
        /// <summary>
        /// Tag polecenia odczytu 
        /// </summary>
        public ListecCommandTag Command { get; private set; }

        /// <summary>
        /// Rejestr startowy
        /// </summary>
        public ushort StartAddress;

        /// <summary>
        /// Ilosc rejestrow do odczytu
        /// </summary>
        public byte RegistersNb;

        /// <summary>
        /// Bazowy rejestr daych dla danego polecenia LAN
        /// </summary>
        public ushort BaseAddressForCommand;

        /// <summary>
        /// ADRES SLAVE do odczytu
        /// </summary>
        public ushort SlaveUnitId { get; set; }

        /// <summary>
        /// Tworzy zestaw parametrów określających polecenie odczytu rejestrów
        /// </summary>
        public ListecSlaveRegistersToRead() { }

        /// <summary>
        /// Tworzy zestaw parametrów określających polecenie odczytu rejestrów urzadzen MODBUS RTU
        /// </summary>
        /// <param name="tag">Tag polecenia</param>
        /// <param name="slaveUnitId">Rejestr grupujacy (adres Slave)</param>
        /// <param name="startAddress">Adres od ktorego nalezy odczytac rejestry</param>
        /// <param name="registersNb">Ilosc rejestrow urzadzenia</param>
        /// <param name="baseAddr">Bazowy adres rejestrow grupy</param>
        public ListecSlaveRegistersToRead(ListecCommandTag tag, ushort slaveUnitId, ushort startAddress, byte registersNb,
            ushort baseAddr)
        {
            // Command has a private setter, so it is set only here; the parameterless constructor
            // leaves it at the enum default.
            Command = tag;
            BaseAddressForCommand = baseAddr;
            StartAddress = startAddress;
            RegistersNb = registersNb;
            SlaveUnitId = slaveUnitId;
        }

        /// <summary>
        /// Odwzorowanie tekstowe struktury parametrów do odczytu
        /// </summary>
        /// <returns>Odwzorowanie tekstowe</returns>
        public override string ToString()
        {
            // Command is a value type here, so ToString is called on it without a null check.
            return string.Format("[ Command:{0} BaseAddress:{1} StartAddress:{2} RegistersNb:{3} SlaveUnit:{4}]",
                Command.ToString(), BaseAddressForCommand, StartAddress, RegistersNb, SlaveUnitId);
        }
    }
}
