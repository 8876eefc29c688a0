/*
 * Polon 6000 central module type that stores four integer PSO values and adds no fault entries of
 * its own. CopyPropertiesFromAnother copies state across only from another PolonPS60_6000: it
 * first runs the base copy and then sets the four PSO values and several inherited fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Policy;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonPS60_6000 : Polon6000CentralModule
    {
        public PolonPS60_6000()
        {
        }

        public int PSOMasterBlock { get; set; }

        public int PSOMasterCommit { get; set; }

        public int PSOMasterErase { get; set; }

        public int PSOFilteringStart { get; set; }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            // With as, any other type gives null, so the whole copy, base part included, is
            // skipped and this object keeps its values.
            PolonPS60_6000 recivedObject = anotherAppObject as PolonPS60_6000;
            if (recivedObject != null)
            {
                // The base copy runs first, so the assignments below win over whatever it set for
                // the same members.
                base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);

                this.PSOMasterBlock = recivedObject.PSOMasterBlock;
                this.PSOMasterCommit = recivedObject.PSOMasterCommit;
                this.PSOMasterErase = recivedObject.PSOMasterErase;
                this.PSOFilteringStart = recivedObject.PSOFilteringStart;

                // These inherited members are set explicitly after the base copy.
                this.ModuleType = recivedObject.ModuleType;
                this.Nb = recivedObject.Nb;
                this.NodeNb = recivedObject.NodeNb;
                this.DeviceType = recivedObject.DeviceType;
                this.SlaveUnitId = recivedObject.SlaveUnitId;
                this.RegisterAddress = recivedObject.RegisterAddress;
                this.DamageRegisterAddress = recivedObject.DamageRegisterAddress;
                this.ConfigurationDescription = recivedObject.ConfigurationDescription;
            }
        }


        public PolonPS60_6000(string name, long parentId, int moduleNb, Config6000ElemModbus config6000ElemModbus) : base(name, parentId, moduleNb, config6000ElemModbus)
        {
            
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<DamageDescription> PossibleFaultDescriptions
        {
            get
            {
                // Hands back the base result directly without building a new list of its own.
                return base.PossibleFaultDescriptions;
            }
     
        }
    }
}
