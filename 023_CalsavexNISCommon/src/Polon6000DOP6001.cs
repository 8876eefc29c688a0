/*
 * Defines a Polon6000 fire detector type that adds only a fixed fault-description table to what it
 * inherits from Polon6000FireDetector. Each entry pairs a text with a number.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Polon6000DOP6001 : Polon6000FireDetector
    {
        public Polon6000DOP6001() { }
        /// <summary>
        /// Both constructors pass their arguments unchanged to the matching Polon6000FireDetector
        /// constructor. This one takes Modbus configuration data, and the next takes an XML line
        /// element.
        /// </summary>
        public Polon6000DOP6001(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
            : base(parentId, param, config6000ElemModbus) { }
        public Polon6000DOP6001(long parentId, XmlPolonLineElement param)
            : base(parentId, param) { }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // A new list is built on every read, so a caller that edits the result does not
                // change later reads. Numbers 2, 3 and 4 have no entry here.
                return new List<DamageDescription>((new List<DamageDescription>()
                    {
                        new DamageDescription("Device doesn't answer", 0),
                        new DamageDescription("Tuning error", 1),
                        new DamageDescription("Fault of EEPROM",5),
                        new DamageDescription("Fault of insulator", 6),
                        new DamageDescription("Fault of device", 7)
                    }));
            }

        }

    }
}
