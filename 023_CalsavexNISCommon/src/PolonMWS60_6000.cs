/*
 * Polon 6000 central module type for four signal lines, LS1 to LS4, each with a break and a
 * short-circuit fault entry after the system-module and restart entries. Like its siblings it adds
 * bypass to the states and four log types, and each getter returns a newly built list with its own
 * items ahead of the base ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMWS60_6000 : Polon6000CentralModule
    {
        public PolonMWS60_6000()
        {
        }

        public PolonMWS60_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus) : base(name, parentId, moduleNb, config6000ElemModbus)
        {
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Line LSn break uses 15 + n and short circuit 23 + n, so LS2 is 17 and 25, and 20
                // to 23 are skipped.
                var result = new List<DamageDescription>(new List<DamageDescription>
                {
                    new DamageDescription("Fault of system's module",14),
                    new DamageDescription("Restart of processor", 15),
                    new DamageDescription("Signal line LS1: break",16),
                    new DamageDescription("Signal line LS2: break",17),
                    new DamageDescription("Signal line LS3: break",18),
                    new DamageDescription("Signal line LS4: break",19),
                    new DamageDescription("Signal line LS1: short circuit",24),
                    new DamageDescription("Signal line LS2: short circuit",25),
                    new DamageDescription("Signal line LS3: short circuit",26),
                    new DamageDescription("Signal line LS4: short circuit",27),
                    

                    
                });
                // The ten entries above stay first; base entries follow unchanged.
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
                // bypass comes ahead of every base state.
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
                // The four added log types precede the base ones.
                var result = new List<LogType>()
                {
                    LogType.DoorOpen,          //29
                    LogType.DoorClose,         //30
                    LogType.Error ,              //19
                    LogType.Warning              //20
                };
                // AddRange copies the base items into this new list.
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }



    }
}
