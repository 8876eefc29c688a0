/*
 * Polon 6000 central module type that matches PolonMLT61_6000: two fault entries, no supply at 8
 * and restart at 15, go ahead of the base entries, while states and log types only copy the base
 * items. Every getter returns a new list on each read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMLT62_6000 : Polon6000CentralModule
    {
        public PolonMLT62_6000()
        {

        }
        /// <summary>
        /// mod is optional with a null default, so callers that have no XmlPolonModule can omit it.
        /// </summary>
        public PolonMLT62_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus, XmlPolonModule mod = null)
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
                // No states of its own; the list is a copy of the base states, so changing it
                // leaves later reads untouched.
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
                // Likewise only the base log types are copied in.
                var result = new List<Logs.Enum.LogType>();
                result.AddRange(base.PossibleLogTypes);
                return result;
            }
        }



    }
}
