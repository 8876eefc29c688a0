/*
 * Holds one Modbus permission entry: an order kind, an integer value and a boolean flag. It gives
 * one text form for general display and one for logs.
 */
using System;
using Newtonsoft.Json;
using System.Xml.Serialization;
using Newtonsoft.Json.Converters;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class RegisterInputPairValue
    {
        public ModbusOrderKinds Key { get; set; }
        public bool isModbusPermission { get; set; }
        public int Value { get; set; }

        public RegisterInputPairValue() { }

        /// <summary>
        /// The parameters arrive as kind, value, permission and are stored in the matching
        /// properties.
        /// </summary>
        public RegisterInputPairValue(ModbusOrderKinds kind, int val, bool permission)
        {
            Key = kind;
            Value = val;
            isModbusPermission = permission;
        }

        public override string ToString()
        {
            // Shows all three fields, including the boolean flag.
            return String.Format("RegisterInputPairValue Kind: {0}, Value:{1}, IsModbusPermission:{2}", Key.ToString(), Value.ToString(), isModbusPermission.ToString());
        }

        public string LogString()
        {
            // Only Value decides the text: 1 gives "Enable", and any other value, such as 0 or 2,
            // gives "Disable". The isModbusPermission flag is not read here.
            return String.Format("Modbus {0} permisions:{1} ", Key, Value == 1 ? "Enable" : "Disable") ;
        }
    }
}
