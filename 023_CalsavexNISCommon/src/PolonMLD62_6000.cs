/*
 * Polon 6000 central module type with the same six fault entries and the same bypass state as
 * PolonMLD61_6000; it differs only in also adding door open and close to its log types. Every
 * getter returns a new list: this class's items first, then those of the matching base property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMLD62_6000 : Polon6000CentralModule
    {
        public PolonMLD62_6000()
        {
        }

        public PolonMLD62_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus) : base(name, parentId, moduleNb, config6000ElemModbus)
        {
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // The fault texts and integers match PolonMLD61_6000 entry for entry; the two
                // lists are kept separately, so editing one leaves the other unchanged.
                var result = new List<DamageDescription>(new List<DamageDescription>
                {
                    new DamageDescription("No power supply 27 V",8),
                    new DamageDescription("Too low power supply 27 V",9),
                    new DamageDescription("Too high power supply 27 V",10),
                    new DamageDescription("Ground fault",11),
                    new DamageDescription("Fault of system's module",14),
                    new DamageDescription("Restart of processor" ,15)
                });
                // AddRange copies, so the base list is not changed.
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
                // bypass leads the list, ahead of the base states.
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
                // Four log types precede the base ones; the door types are what set this class
                // apart from PolonMLD61_6000.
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
