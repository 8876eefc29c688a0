/*
 * Defines the ROP element family as thin subclasses of Polon6000SimpleLinearElement that only pass
 * constructor arguments through and adjust the capability lists. Polon6000ROP adds nothing of its
 * own. PolonROP4001_6000 removes deviceOn from both its states and its log types.
 * PolonROP4007_6000 supplies its own fault-code table, which includes radio-detector faults on
 * codes 1 to 3.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using Torlaren.Integrations;
using Torlaren.Integrations.Polon;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;
using System.Xml.Serialization;
using Utilities;
namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Polon6000ROP : Polon6000SimpleLinearElement
    {
        /// <summary>
        /// The parameterless constructor allows creation without configuration data. The other two
        /// map device parameters or an XML line element through the base.
        /// </summary>
        public Polon6000ROP() : base() { }
        public Polon6000ROP(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }
        public Polon6000ROP(long parentId, XmlPolonLineElement param) : base(parentId, param) { }
    }
    [Serializable]
    public class PolonROP4001_6000 : Polon6000ROP
    {
        public PolonROP4001_6000() : base() { }
        public PolonROP4001_6000(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }
        public PolonROP4001_6000(long parentId, XmlPolonLineElement param) : base(parentId, param) { }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                var list = new List<State>();
                list.AddRange(base.PossibleStates);
                // List.Remove drops only the first matching entry, which leaves deviceDamage and
                // the other inherited states in place.
                list.Remove(State.deviceOn);
                return list;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var list = new List<LogType>();
                list.AddRange(base.PossibleLogTypes);
                // deviceOn is removed, but deviceDamage and endOfDamageDevice, added alongside it
                // by the parent, stay.
                list.Remove(LogType.deviceOn);
                return list;
            }
        }

    }
    [Serializable]
    public class PolonROP4007_6000 : Polon6000ROP
    {
        public PolonROP4007_6000() : base() { }
        public PolonROP4007_6000(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus) : base(parentId, param, config6000ElemModbus) { }
        public PolonROP4007_6000(long parentId, XmlPolonLineElement param) : base(parentId, param) { }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Returns a new list holding the inherited log types unchanged.
                var list = new List<LogType>();
                list.AddRange(base.PossibleLogTypes);
                return list;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Replaces the base table entirely, adding codes 1 to 3 for radio detectors. Code
                // 4 has no text in either table.
                return new List<DamageDescription>(new List<DamageDescription> {
                    new DamageDescription("Device doesn't answer", 0),
                    new DamageDescription("Radio detector: no answer", 1),
                    new DamageDescription("Radio detector: removal of a detector from socket", 2),
                    new DamageDescription("Radio detector: low battery", 3),
                    new DamageDescription("Fault of device", 5),
                    new DamageDescription("Fault of insulator", 6),
                    new DamageDescription("Fault of device", 7)});
            }
        }
    }
}
