/*
 * Polon 6000 central module type that adds only fault texts. Each read of
 * PossibleFaultDescriptions builds a new list with twelve entries of its own, each a text paired
 * with an integer, and then appends every entry the base property returns. States and log types
 * are inherited unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonMCS60_6000 : Polon6000CentralModule
    {
        public PolonMCS60_6000()
        {
        }

        public PolonMCS60_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus) : base(name, parentId, moduleNb, config6000ElemModbus)
        {
        }

        /// <summary>
        /// XmlIgnore keeps XmlSerializer from writing this list, which is computed on each read
        /// rather than stored.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                var result = new List<DamageDescription>(new List<DamageDescription>()
                {
                    new DamageDescription("Fault of battery",8),
                    new DamageDescription("Fault of power supply in channel A",9),
                    new DamageDescription("Fault of power supply in channel B" ,10),
                    new DamageDescription("Reserve" ,11),
                    new DamageDescription("Restart of processor",12),
                    new DamageDescription("Error of opening IO system",13),
                    new DamageDescription("Error of configuration of IO system" ,14),
                    new DamageDescription("No printer" ,24),
                    new DamageDescription("No paper in printer",25),
                    new DamageDescription("Low paper in printer",26),
                    new DamageDescription("Fault power suply in printer",27),
                    new DamageDescription("Error in printer" ,28),
                });
                // Base entries follow the twelve above, so the result always starts with this
                // class's entries; nothing filters out an integer that both sets might use.
                result.AddRange(base.PossibleFaultDescriptions);
                return result;
            }
        }
    }
}
