/*
 * Models an addressed line of a Polon 6000 central module on top of the shared Polon6000Line
 * register handling, adding a stored line type number and a replace-detection flag. The type
 * number is mapped to an AddressedLineTypeInfo value, and that value's name is the translation key
 * for the logged type text. The flag is shown as a translated Yes or No. The lists of states,
 * orders, log types and fault descriptions are built anew on each read, and orders appear only
 * while the license allows Polon control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.DeviceTrouble;
using Calsavex.NIS.Common.Essential.Integrations.Polon6000;
using Res = Translation.dictionary;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class Polon6000AddressedLine : Polon6000Line, IPolon6000SuperviseLine
    {
        /// <summary>
        /// Stored as an int; AddressedLineControlTopologyText shows only the value 1 as Yes and
        /// every other value as No.
        /// </summary>
        public int replaceDetection { get; set; }

        /// <summary>
        /// 1-Петля 2220А
        /// 2-Линия 6000
        /// 3-Линия 4000
        /// </summary>
        public int AddressedLineTypeNumber { get; set; }

        /// <summary>
        /// сравнение и установка с другим линиями (кроме id)
        /// </summary>
        /// <param name="anotherAppObject"></param>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            // When the source is not an addressed line nothing is copied, not even the base
            // properties, so this line stays unchanged.
            Polon6000AddressedLine polon6000AddressedLine = anotherAppObject as Polon6000AddressedLine;
            if (polon6000AddressedLine != null)
            {
                // Base properties are copied first, then the two fields this class adds.
                base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
                this.replaceDetection = polon6000AddressedLine.replaceDetection;
                this.AddressedLineTypeNumber = polon6000AddressedLine.AddressedLineTypeNumber;
            }
        }

        [XmlIgnore]
        public AddressedLineTypeInfo AddressedLineType
        {
            get
            {
                // Goes by the cases below: 1 gives Polon4000Loop, 2 Polon6000Radial, 3
                // Polon4000Radial and 4 TELSAP. Zero or any other number falls back to
                // Polon6000Loop.
                switch (this.AddressedLineTypeNumber)
                {
                    case 1:
                        return AddressedLineTypeInfo.Polon4000Loop;
                    case 2:
                        return AddressedLineTypeInfo.Polon6000Radial;
                    case 3:
                        return AddressedLineTypeInfo.Polon4000Radial;
                    case 4:
                        return AddressedLineTypeInfo.TELSAP;
                    default:
                        return AddressedLineTypeInfo.Polon6000Loop;
                }
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Without the Polon control license an empty list is returned, matching
                // Polon6000Line.DoCommand, which then ignores every order.
                List<Order> orders = new List<Order>();

                if (CurrentLicenseSetting.IsPolonControling)
                {
                    orders = new List<Order>()
                    {
                        new Order(OrderKind.blockElement),
                        new Order(OrderKind.unblockElement),
                    };
                }

                return orders;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // The numbers are fault codes 0 to 8; a fresh list is built on every read, so
                // callers may change it freely.
                return new List<DamageDescription>(
                    new List<DamageDescription>
                    {
                        new DamageDescription("Short circuit of line",0),
                        new DamageDescription("Short circuit of loop",1),
                        new DamageDescription("Break",2),
                        new DamageDescription("Elements have been changed",3),
                        new DamageDescription("Device doesn't answer",4),
                        new DamageDescription("Undeclared elements",5),
                        new DamageDescription("Bad Line parameters",6),
                        new DamageDescription("Too much devices on line",7),
                        new DamageDescription("Module doesn't answer",8)
                    }
                    );
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override PropertyInfo[] LogProperties
        {
            get
            {
                // Type.GetProperty also finds inherited public properties such as LineNumber,
                // LoopNb and Nb, so base members can be listed by name here.
                return new List<PropertyInfo>()
                {
                    typeof(Polon6000AddressedLine).GetProperty("replaceDetection"),
                    typeof(Polon6000AddressedLine).GetProperty("AddressedLineTypeText"),
                    typeof(Polon6000AddressedLine).GetProperty("AddressedLineControlTopologyText"),
                    typeof(Polon6000AddressedLine).GetProperty("LineNumber"),
                    typeof(Polon6000AddressedLine).GetProperty("DeviceType"),
                    typeof(Polon6000AddressedLine).GetProperty("LoopNb"),
                    typeof(Polon6000AddressedLine).GetProperty("Nb"),
                }.ToArray();
            }
        }
        [XmlIgnore]
        [IgnorePropertyOnComparasion]

        public string AddressedLineTypeText
        {
            get
            {
                // The enum member name is the key looked up in the translation dictionary; for
                // example, type number 2 gives the key Polon6000Radial.
                return Res.Instance[this.AddressedLineType.ToString()];
            }
        }
        [XmlIgnore]
        [IgnorePropertyOnComparasion]

        public string AddressedLineControlTopologyText
        {
            get
            {
                // Only exactly 1 reads as Yes; 0, 2 or a negative value all read as No.
                if (replaceDetection == 1)
                    return Res.Instance["Yes"];
                else
                    return Res.Instance["No"];
            }
        }

        public Polon6000AddressedLine()
        {
            // LineType is XML-ignored in Polon6000Line, so after deserialisation this constructor
            // is what gives it the value that IsTheSame compares.
            LineType = Polon6000LineType.AddressedLine;
        }
        public Polon6000AddressedLine(Polon6000CentralModule module, Config6000ElemModbus ce6000modbus, Torlaren.Integrations.Polon.Common.BasePolonParameters param)
            : base(module, ce6000modbus, param)
        {
            LineType = Polon6000LineType.AddressedLine;
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // This list replaces the base states instead of extending them, unlike
                // PossibleLogTypes below.
                return new List<State>()
                {
                        State.damage,
                        State.bypass,
                        State.connected,
                        State.noLicense
                };
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                List<Logs.Enum.LogType> logTypes = new List<Logs.Enum.LogType> 
                    { 
                        Logs.Enum.LogType.Damage, 
                        Logs.Enum.LogType.End_Of_Damages, 
                        Logs.Enum.LogType.Bypass_State_Set, 
                        Logs.Enum.LogType.Bypass_State_Removed,
                        Logs.Enum.LogType.Testing_Of_Device_Stopped,
                    };
                // The line's own log types come first, followed by everything the base class
                // allows.
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }
    }
}
