/*
 * Defines a Polon6000 fire detector type that adds only its own fault-description table to
 * Polon6000FireDetector. Numbers 1 to 3 cover radio-detector faults, and the rest cover no answer,
 * memory, insulator and device faults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Polon6000DUR4047 : Polon6000FireDetector
    {
        public Polon6000DUR4047() { }
        /// <summary>
        /// Both constructors hand their arguments straight to the base. This one takes Modbus
        /// configuration, and the next takes an XML line element.
        /// </summary>
        public Polon6000DUR4047(long parentId, BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
            : base(parentId, param, config6000ElemModbus) { }
        public Polon6000DUR4047(long parentId, XmlPolonLineElement param)
            : base(parentId, param) { }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // A fresh list is returned on each read, so callers cannot change the table for
                // others. Number 4 has no entry, so a lookup for it finds nothing here.
                return new List<DamageDescription>((new List<DamageDescription>()
                    {
                        new DamageDescription("Device doesn't answer", 0),
                        new DamageDescription("Radio detector: no answer", 1),
                        new DamageDescription("Radio detector: removal of a detector from socket", 2),
                        new DamageDescription("Radio detector: low battery", 3),
                        new DamageDescription("Fault of EEPROM",5),
                        new DamageDescription("Fault of insulator", 6),
                        new DamageDescription("Fault of device", 7)
                    }));
            }
        }
    }
}
