/*
 * Polon 6000 central module type that extends three base lists: fault texts, states and log types.
 * Each getter builds a new list on every read, puts this class's items first and then appends
 * whatever the matching base property returns, so adding to or removing from the returned list
 * never changes a later read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMKS60_6000 : Polon6000CentralModule
    {
        public PolonMKS60_6000()
        {
        }

        public PolonMKS60_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus) : base(name, parentId, moduleNb, config6000ElemModbus)
        {
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Each short-circuit integer is its line's break integer plus 8, for example LS1
                // break 18 and short circuit 26; values 22 to 25 are skipped.
                var result = new List<DamageDescription>(new List<DamageDescription>()
                {
                    new DamageDescription("Fault of system's module",14),
                    new DamageDescription("Restart of processor", 15),
                    new DamageDescription("Relay PK1: no continuity of line",16),
                    new DamageDescription("Relay PK2: no continuity of line",17),
                    new DamageDescription("Signal line LS1: break",18),
                    new DamageDescription("Signal line LS2: break",19),
                    new DamageDescription("Control line LK1: break", 20),
                    new DamageDescription("Control line LK2: break",21),
                    new DamageDescription("Signal line LS1: short circuit",26),
                    new DamageDescription("Signal line LS2: short circuit",27),
                    new DamageDescription("Control line LK1: short circuit", 28),
                    new DamageDescription("Control line LK2: short circuit",29)

                    
                });
                // AddRange copies the base entries into this list, so the base collection itself
                // is left as it was.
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
                // bypass is offered for this module in addition to the base states and comes first
                // in the list.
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
                // Door open and close, error and warning are put ahead of the base log types; the
                // same four appear in several sibling module classes.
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
