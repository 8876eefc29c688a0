/*
 * A configuration collection of virtual zone compositions with one backing list exposed twice.
 * LvirtualZoneComposition is the property XML serialization writes; the overridden Items gives the
 * base class the same list but is skipped by XML serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VirtualZoneCompositions : OwnerItemsConfiguration<VirtualZoneCompositions, VirtualZoneComposition, VirtualZoneCompositionsXml>
    {

        private List<VirtualZoneComposition> _virtualZoneCompositionList;
        public VirtualZoneCompositions() { }
        public List<VirtualZoneComposition> LvirtualZoneComposition
        {
            get => _virtualZoneCompositionList;
            set => _virtualZoneCompositionList = value;
        }

        [System.Xml.Serialization.XmlIgnore]
        public override List<VirtualZoneComposition> Items
        {
            get => _virtualZoneCompositionList;
            set => _virtualZoneCompositionList = value;
        }

        protected override bool CreateAlways => true;

        /// <summary>
        /// A linear search that returns the first element with the id, or null when none matches.
        /// It throws if the list was never assigned, since the parameterless constructor leaves it
        /// null.
        /// </summary>
        public VirtualZoneComposition GetElementById(long id) => LvirtualZoneComposition.Where(c => c.Id == id).FirstOrDefault();
        public void Init() { Utilities.LogsTools.AddLogToFile("VirtualZoneComposition module initiated"); }
    }
}
