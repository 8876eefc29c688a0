using System.Reflection;
using Torlaren.Integrations.Polon.Common;

namespace Torlaren.Integrations.Polon.P6000
{
    /// <summary>
    /// An element polled over Modbus: state and damage registers at the given addresses on
    /// SlaveUnitId.
    /// </summary>
    public interface IPolon6000Element
    {
        /// <summary>
        /// Element's ID 
        /// </summary>
        long Id { get; set; }

        string ConfigurationDescription { get; set; }

        /// <summary>
        /// Adres rejestru w którym zapisywany jest stan elementu
        /// </summary>
        ushort RegisterAddress { get; set; }

        /// <summary>
        /// Adres rejestru w którym zapisywany jest stan uszkodzeń elementu
        /// </summary>
        ushort DamageRegisterAddress { get; set; }

        string DeviceType { get; set; }

        /// <summary>
        /// ID urządzenia Modbus (Polon 6000)
        /// Zawiera ID węzła w którym znajduje się element
        /// </summary>
        byte SlaveUnitId { get; set; }

        ElementTestState TestStates { get; set; }

        ElementBlockState BlockStates { get; set; }

        PropertyInfo[] LogProperties { get; }

        /// <summary>
        /// Both methods return bool; its meaning is set by the implementing class.
        /// </summary>
        bool SetConnectedState(bool value);
        /// <summary>
        /// regType selects how the raw int values are decoded.
        /// </summary>
        bool SetDataOnElement(int[] data, Polon6000RegisterType regType);
    }
}
