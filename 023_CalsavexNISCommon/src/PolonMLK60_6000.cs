/*
 * Polon 6000 central module type that extends the base fault texts, states and log types. Each
 * getter creates a new list on every read, places this class's items first and appends whatever
 * the base property returns. Its four fault entries cover channel A and B power supply, the system
 * module and processor restart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMLK60_6000 : Polon6000CentralModule
    {
        public PolonMLK60_6000()
        {
        }

        public PolonMLK60_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus) : base(name, parentId, moduleNb, config6000ElemModbus)
        {
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Integers 12 and 13 here belong to the channel supplies, whereas PolonMCS60_6000
                // pairs the same channel texts with 9 and 10, so the integer for a given text is
                // set per class.
                var result = new List<DamageDescription>(new List<DamageDescription>()
                {
                    new DamageDescription("Fault of power supply in channel A" ,12),
                    new DamageDescription("Fault of power supply in channel B" ,13),
                    new DamageDescription("Fault of system's module",14),
                    new DamageDescription("Restart of processor", 15)
                    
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
                // bypass is put ahead of the base states.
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
                // Door open and close, error and warning come before the base log types.
                var result = new List<LogType>()
                {
                    LogType.DoorOpen,          //29
                    LogType.DoorClose,         //30
                    LogType.Error ,              //19
                    LogType.Warning              //20
                };
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }



    }
}
