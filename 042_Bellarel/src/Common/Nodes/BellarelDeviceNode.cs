/*
 * Holds one device's name, address, alarm and point counts, and element lists, and sorts its
 * numeric type into device families. The constructor sets every field, so the lists start empty
 * and the counters start at zero, not null.
 */
using System.Collections.Generic;
using Bellarel.Enums;

namespace Bellarel.Common.Nodes
{
    public class BellarelDeviceNode
    {
        public int? DeviceAddress { get; set; }
        public BellarelDeviceType? Type { get; set; }
        public string Name { get; set; }
        public int? TotalDiagAlarms { get; set; }
        public int? TotalAlarms { get; set; }
        public int? TotalPoints { get; set; }
        
        /// <summary>
        /// Each family check reads Type.Value, so it throws if Type was set to null. Families use
        /// 256-wide ranges, so for type 0x0203 (515, in 512..767) only IsSilverDevice is true.
        /// Unknown (-1) matches no range.
        /// </summary>
        public bool IsCrossfireDevice => 
            (int)this.Type.Value > 0 &&
            (int)this.Type.Value < 256;
        
        public bool IsSennetDevice => 
            (int)this.Type.Value >= 256 &&
            (int)this.Type.Value < 512;
        
        public bool IsSilverDevice => 
            (int)this.Type.Value >= 512 &&
            (int)this.Type.Value < 768;
        
        public bool IsMXDevice => 
            (int)this.Type.Value >= 768 &&
            (int)this.Type.Value < 1024;
        
        public bool IsVoiceDevice => 
            (int)this.Type.Value >= 1024 &&
            (int)this.Type.Value < 1280;

        
        public bool IsSentraxDevice => 
            (int)this.Type.Value >= 1280 &&
            (int)this.Type.Value < 1536;
        
        public bool IsCCCDevice => 
            (int)this.Type.Value >= 1536 &&
            (int)this.Type.Value < 1792;
        
        public bool IsFiberPetrolDevice => 
            (int)this.Type.Value >= 1792 &&
            (int)this.Type.Value < 2048;
        
        public bool IsKryptonDevice => 
            (int)this.Type.Value >= 2048 &&
            (int)this.Type.Value < 2304;  
        
        /// <summary>
        /// Starcom is an exact match on 0x0900 (2304), just past the Krypton range. Codes above
        /// 2304 belong to no family.
        /// </summary>
        public bool IsStarcomDevice =>
            this.Type.Value == BellarelDeviceType.StarcomDEV;
        
        public List<NodeElement> ControlsAndOutputs { get; set; }
        public List<SensorNodeElement> ZonesOrInputs { get; set; }

        public BellarelDeviceNode(int devAddr, int type)
        {
            Name = "";
            DeviceAddress = devAddr;
            // The cast accepts any int, including codes that BellarelDeviceType does not name. The
            // range checks still classify such codes.
            Type = (BellarelDeviceType)type;
            ControlsAndOutputs = new List<NodeElement>();
            ZonesOrInputs = new List<SensorNodeElement>();
            TotalAlarms = 0;
            TotalDiagAlarms = 0;
            TotalPoints = 0;
        }
        
    }
}
