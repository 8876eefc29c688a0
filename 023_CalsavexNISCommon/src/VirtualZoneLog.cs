/*
 * Records changes to virtual zone templates: one constructor records a template change with a zone
 * and composition, the other a revert with only a zone. Both resolve display names at creation
 * time from the global panel and composition lists, storing "-" when an id is not found. Name
 * returns only the parenthesised names, not the base name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Logs.Enum;
using Calsavex.NIS.Common;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VirtualZoneLog:Log
    {
        public long VirtualZoneId { get; set; }

        public long CompositionId { get; set; }

        public string ZoneName { get; set; }

        public string CompostionName { get; set; }    

        public VirtualZoneLog()
        {
        }

        /// <summary>
        /// The description is the translated text for "Template has been changed" and the timestamp
        /// is the current local time.
        /// </summary>
        public VirtualZoneLog(long virtualZoneId, long compositionId) : base(Logs.Enum.LogType.VIRTUAL_ZONE_CHANGED, Translation.dictionary.Instance["Template has been changed"], DateTime.Now)
        {
            VirtualZoneId = virtualZoneId;
            
            var virtualZones = VirtualZoneManager.getVirtualZones(Panels.Instance.LPanels);
            ZoneName = getVirtualZoneName(virtualZones, VirtualZoneId);
            CompositionId = compositionId;
            CompostionName = getCompositionName(VirtualZoneCompositions.Instance.LvirtualZoneComposition, CompositionId);
        }

        private string getCompositionName(List<VirtualZoneComposition> list, long id)
        {
            VirtualZoneComposition composition = list.Where(xx => xx.Id == id).FirstOrDefault();

            if (composition == null)
            {
                return "-";
            }

            return composition.Name;
        }

        private string getVirtualZoneName(List<VirtualZone> list, long id)
        {
            VirtualZone zone = list.Where(xx => xx.Id == id).FirstOrDefault();

            if (zone == null)
            {
                return "-";
            }

            return zone.Name;
        }

        /// <summary>
        /// CompositionId and CompostionName are not set here, so they stay 0 and null.
        /// </summary>
        public VirtualZoneLog(long virtualZoneId) : base(LogType.VIRTUAL_ZONE_REVERTED, Translation.dictionary.Instance["Template has been reverted"], DateTime.Now)
        {
            VirtualZoneId = virtualZoneId;

            var virtualZones = VirtualZoneManager.getVirtualZones(Panels.Instance.LPanels);
            ZoneName = getVirtualZoneName(virtualZones, VirtualZoneId);            
        }

        /// <summary>
        /// E.g. zone "North" with composition "Night" gives " (North - Night)" for a change and "
        /// (North)" for a revert; any other type gives an empty string.
        /// </summary>
        public override string Name
        {
            get
            {
                if (LType == LogType.VIRTUAL_ZONE_REVERTED)
                {
                    return String.Format(" ({0})", ZoneName);
                }

                if (LType == LogType.VIRTUAL_ZONE_CHANGED)
                {
                    return String.Format(" ({0} - {1})", ZoneName, CompostionName);
                }

                return "";
            }
        }
        public static LogType[] PossibleLogTypesList =>
            new LogType[]
            {
                LogType.VIRTUAL_ZONE_CHANGED,
                LogType.VIRTUAL_ZONE_REVERTED,
            };

    }

}
