/*
 * Polon 6000 central module type whose only additions are two fault entries, a 27 V supply loss at
 * 8 and processor restart at 15, placed ahead of the base entries. Its states and log types add
 * nothing, but each read still returns a new list filled with the base items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMLT61_6000 : Polon6000CentralModule
    {
        public PolonMLT61_6000()
        {

        }
        /// <summary>
        /// The trailing XmlPolonModule argument defaults to null, so a call with just the first
        /// four arguments also binds here.
        /// </summary>
        public PolonMLT61_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus, XmlPolonModule mod = null)
            : base(name, parentId, moduleNb, config6000ElemModbus)
        {
      
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                
                var result = new List<DamageDescription>(new List<DamageDescription>()
                {
                    new DamageDescription("No power supply 27 V",8),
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
                // Starts empty, so the result equals the base states, copied into a list the
                // caller may change.
                var result = new List<State>();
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
                var result = new List<Logs.Enum.LogType>();
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }



    }
}
