/*
 * Polon 6000 central module type whose fault entries cover SETUP, FRAM and FLASH memory faults and
 * processor restart, added ahead of the base entries; it also adds bypass to the states and four
 * log types. Each getter returns a new list on every read, so callers may add or remove items
 * freely.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMSR60_6000 : Polon6000CentralModule
    {
        public PolonMSR60_6000()
        {
        }

        public PolonMSR60_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus) : base(name, parentId, moduleNb, config6000ElemModbus)
        {
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Here 14 is the FLASH memory fault, not the system-module fault that several
                // sibling classes pair with 14, so the text for an integer depends on the module
                // class.
                var result = new List<DamageDescription>(new List<DamageDescription>
                {
                    new DamageDescription("Fault of SETUP memory",12),
                    new DamageDescription("Fault of FRAM memory",13),
                    new DamageDescription("Fault of FLASH memory",14),
                    new DamageDescription("Restart of processor" ,15)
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
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // These four precede the base log types.
                var result = new List<LogType>()
                {
                    LogType.DoorOpen,          //29
                    LogType.DoorClose,         //30
                    LogType.Error,             //19
                    LogType.Warning            //20
                };
                // AddRange copies the base items into result.
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }


    }
}
