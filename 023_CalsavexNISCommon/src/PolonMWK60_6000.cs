/*
 * Polon 6000 central module type for eight control lines, LK1 to LK8: its fault list gives each
 * line a break entry and a short-circuit entry, after the system-module and restart entries.
 * States gain bypass and log types gain four entries. Every getter builds a new list on each read
 * with this class's items first and the base items appended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMWK60_6000 : Polon6000CentralModule
    {
        public PolonMWK60_6000()
        {
        }

        public PolonMWK60_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus) : base(name, parentId, moduleNb, config6000ElemModbus)
        {
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Line LKn break uses 15 + n and short circuit 23 + n; for LK5 that is 20 and 28.
                // Together with 14 and 15 the list fills every integer from 14 to 31 without a
                // gap.
                var result = new List<DamageDescription>(new List<DamageDescription>
                {
                    new DamageDescription("Fault of system's module",14),
                    new DamageDescription("Restart of processor", 15),
                    new DamageDescription("Control line LK1: break",16),
                    new DamageDescription("Control line LK2: break",17),
                    new DamageDescription("Control line LK3: break",18),
                    new DamageDescription("Control line LK4: break",19),
                    new DamageDescription("Control line LK5: break",20),
                    new DamageDescription("Control line LK6: break",21),
                    new DamageDescription("Control line LK7: break",22),
                    new DamageDescription("Control line LK8: break",23),
                    new DamageDescription("Control line LK1: short circuit",24),
                    new DamageDescription("Control line LK2: short circuit",25),
                    new DamageDescription("Control line LK3: short circuit",26),
                    new DamageDescription("Control line LK4: short circuit",27),
                    new DamageDescription("Control line LK5: short circuit",28),
                    new DamageDescription("Control line LK6: short circuit",29),
                    new DamageDescription("Control line LK7: short circuit",30),
                    new DamageDescription("Control line LK8: short circuit",31),

                    
                });
                // Base entries come after all eighteen of this class's, so the first eighteen
                // items of the result are always the ones above.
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
                // bypass leads the state list.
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
                // Door open and close, error and warning are placed before the base log types.
                var result = new List<LogType>()
                {
                    LogType.DoorOpen,          //29
                    LogType.DoorClose,         //30
                    LogType.Error ,              //19
                    LogType.Warning              //20
                };
                // AddRange copies, so the base property's collection is not modified.
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }



    }
}
