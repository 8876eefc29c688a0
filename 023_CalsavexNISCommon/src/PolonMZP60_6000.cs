/*
 * Polon 6000 central module type that, besides extending the base fault texts, states and log
 * types, carries two integer settings, LockDischarge and ChargingCurrent. The full constructor
 * fills them from the string fields of an optional XmlPolonModule, falling back to 0 when that
 * object is null or a string is not a whole number; the parameterless one sets both to 0. Each
 * list getter returns a new list on every read with this class's items first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMZP60_6000 : Polon6000CentralModule
    {
        public PolonMZP60_6000()
        {
            // Both settings start at 0, the same value the full constructor uses when no module
            // data is given.
            LockDischarge = 0;
            ChargingCurrent = 0;
        }
        public PolonMZP60_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus, XmlPolonModule mod = null)
            : base(name, parentId, moduleNb, config6000ElemModbus)
        {
            if (mod != null)
            {
                // TryParse accepts an optional sign and surrounding white space, so " 12" gives
                // 12, while null, "abc" or "7.5" fail and fall back to 0; a number beyond int
                // range also fails.
                if (!int.TryParse(mod.LockDischarge, out int locDischarge))
                    locDischarge = 0;
                LockDischarge = locDischarge;

                // ChargingCurrent is parsed the same way and independently, so a bad LockDischarge
                // string does not stop it being read.
                if (!int.TryParse(mod.ChargingCurrent, out int chargCurrent))
                    chargCurrent = 0;
                ChargingCurrent = chargCurrent;
            }
            else
            {
                LockDischarge = 0;
                ChargingCurrent = 0;
            }
        }


        /// <summary>
        /// Public read-write and without XmlIgnore, so XmlSerializer writes and reads it, unlike
        /// the computed lists below.
        /// </summary>
        public int LockDischarge { get; set; }

        public int ChargingCurrent { get; set; }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Integers run from 8 to 23 with 10 and 21 skipped; here the system-module and
                // restart entries sit at 19 and 20.
                var result = new List<DamageDescription>(new List<DamageDescription>()
                {
                    new DamageDescription("Fault of power supply",8),
                    new DamageDescription("Low battery",9),
                    new DamageDescription("No battery" ,11),
                    new DamageDescription("Ground fault",12),
                    new DamageDescription("Exceeded internal resistance of battery",13),
                    new DamageDescription("Faulty charging circuit" ,14),
                    new DamageDescription("Elevated ambient temperature of battery",15),
                    new DamageDescription("Faulty control circuit",16),
                    new DamageDescription("Fault of voltage 24 V" ,17),
                    new DamageDescription("Exceeded current consumption" ,18),
                    new DamageDescription("Fault of system's module",19),
                    new DamageDescription("Restart of processor" ,20),
                    new DamageDescription("Fault of temperature probe",22),
                    new DamageDescription("Relay PK2: no continuity",23)
                });
                result.AddRange(base.PossibleFaultDescriptions);
                return result;
            }
        }
        
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // bypass is placed first.
                var result = new List<State>() { State.bypass };
                result.AddRange(base.PossibleStates);
                return result;
            }
        }
        
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                var result = new List<Logs.Enum.LogType>()
                {
                    Logs.Enum.LogType.DoorOpen,          //29
                    Logs.Enum.LogType.DoorClose,         //30
                    Logs.Enum.LogType.Error ,              //19
                    Logs.Enum.LogType.Warning              //20
                };
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }



    }
}
