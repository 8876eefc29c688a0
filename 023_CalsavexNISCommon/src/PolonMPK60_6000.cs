/*
 * Polon 6000 central module type that extends the base fault texts, states and log types, building
 * a new list each read with its own items first and the base items appended. Its fault entries
 * cover the system module, processor restart and the continuity of relays PK1 to PK4.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMPK60_6000 : Polon6000CentralModule
    {
        public PolonMPK60_6000()
        {
        }

        public PolonMPK60_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus) : base(name, parentId, moduleNb, config6000ElemModbus)
        {
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Relay PKn takes integer 15 + n, so PK1 is 16 and PK4 is 19; 14 and 15 hold the
                // system-module and restart entries, as in several sibling classes.
                var result = new List<DamageDescription>(new List<DamageDescription>
                {
                    new DamageDescription("Fault of system's module",14),
                    new DamageDescription("Restart of processor", 15),
                    new DamageDescription("Relay PK1: no continuity",16),
                    new DamageDescription("Relay PK2: no continuity",17),
                    new DamageDescription("Relay PK3: no continuity",18),
                    new DamageDescription("Relay PK4: no continuity",19),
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
                // bypass precedes every base state.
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
                // Door open and close, error and warning are listed before the base log types.
                var result = new List<LogType>()
                {
                    LogType.DoorOpen,          //29
                    LogType.DoorClose,         //30
                    LogType.Error ,              //19
                    LogType.Warning              //20
                };
                // AddRange copies the base items, so the list returned by the base property is
                // left unchanged.
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }



    }
}
