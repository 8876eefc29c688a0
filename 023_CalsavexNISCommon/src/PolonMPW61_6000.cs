/*
 * Polon 6000 central module type that extends the base fault texts, states and log types; each
 * getter returns a newly built list with this class's items first and the base items after them.
 * Its fault entries cover relays PK1 and PK2 and control lines LK1 and LK2.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMPW61_6000 : Polon6000CentralModule
    {
        public PolonMPW61_6000()
        {
        }

        public PolonMPW61_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus) : base(name, parentId, moduleNb, config6000ElemModbus)
        {
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // A short-circuit integer is the break integer of the same line plus 8: LK1 break
                // 18 becomes short circuit 26, LK2 19 becomes 27. The texts match PolonMKS60_6000,
                // but there LK1 and LK2 breaks use 20 and 21.
                var result = new List<DamageDescription>(new List<DamageDescription>
                {
                    new DamageDescription("Fault of system's module",14),
                    new DamageDescription("Restart of processor", 15),
                    new DamageDescription("Relay PK1: no continuity of line",16),
                    new DamageDescription("Relay PK2: no continuity of line",17),
                    new DamageDescription("Control line LK1: break", 18),
                    new DamageDescription("Control line LK2: break",19),
            
                    new DamageDescription("Control line LK1: short circuit", 26),
                    new DamageDescription("Control line LK2: short circuit",27)

                });
                // Base fault entries are appended after the eight above without any check for
                // shared integers.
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
                // bypass comes before the base states.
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
                // Door open and close, error and warning go ahead of the base log types.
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
