/*
 * Polon 6000 central module type that extends the base fault texts, states and log types, building
 * a fresh list on every read with its own items first and the base items appended. Its fault
 * entries cover the 27 V supply and a ground fault, plus the system-module and restart entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMLD61_6000 : Polon6000CentralModule
    {
        public PolonMLD61_6000()
        {
        }

        public PolonMLD61_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus) : base(name, parentId, moduleNb, config6000ElemModbus)
        {
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // The supply entries use 8 to 10 and the ground fault 11; 12 and 13 are skipped
                // before the system-module and restart entries at 14 and 15.
                var result = new List<DamageDescription>(new List<DamageDescription>()
                {
                    new DamageDescription("No power supply 27 V",8),
                    new DamageDescription("Too low power supply 27 V",9),
                    new DamageDescription("Too high power supply 27 V",10),
                    new DamageDescription("Ground fault",11),
                    new DamageDescription("Fault of system's module",14),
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
                // Adds bypass ahead of the base states.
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
                // Only error and warning are added here, without the door open and close types
                // that PolonMLD62_6000 adds.
                var result = new List<LogType>()
                {
                    LogType.Error ,              //19
                    LogType.Warning              //20
                };
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }



    }
}
