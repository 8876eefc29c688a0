/*
 * Krypton SUG2 device that defines its own possible-diagnostics list and otherwise relies on
 * BellarelKryptonDevice, whose node-based constructor sets NetworkType to 10.
 */
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelKryptonSUG2Device : BellarelKryptonDevice
    {
        public BellarelKryptonSUG2Device()
        {

        }
        public BellarelKryptonSUG2Device(long parentId, Bellarel.Common.Nodes.BellarelDeviceNode n) : base(parentId, n)
        {
        }
        
        /// <summary>
        /// Kept out of XML serialization and marked with the comparison-ignore attribute, as the
        /// getter computes the value on demand.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Returns a new 13-entry list on each read: the same five ConfSus entries as the
                // SU and SUG1 devices, then eight AutomaticTest entries numbered 1 to 8. Unlike SU
                // and SUG1, SENSOR_WITHOUT_RANGES and ESD are absent, so FROST moves from number 9
                // to number 8.
                return new List<PossibleDamageElement>()
                {
                    new PossibleDamageElement(BellarelTrouble.IC1, BellarelDescriptionEnum.ConfSus),
                    new PossibleDamageElement(BellarelTrouble.IC2, BellarelDescriptionEnum.ConfSus),
                    new PossibleDamageElement(BellarelTrouble.IC3, BellarelDescriptionEnum.ConfSus),
                    new PossibleDamageElement(BellarelTrouble.IC4, BellarelDescriptionEnum.ConfSus),
                    new PossibleDamageElement(BellarelTrouble.AutoTest_DCA, BellarelDescriptionEnum.ConfSus),


                    new PossibleDamageElement(BellarelTrouble.AutoTest_DCA, BellarelDescriptionEnum.AutomaticTest, 1),
                    new PossibleDamageElement(BellarelTrouble.AutoTest_PLU, BellarelDescriptionEnum.AutomaticTest, 2),
                    new PossibleDamageElement(BellarelTrouble.AutoTest_IED, BellarelDescriptionEnum.AutomaticTest, 3),
                    new PossibleDamageElement(BellarelTrouble.AutoTest_GDC, BellarelDescriptionEnum.AutomaticTest, 4),
                    new PossibleDamageElement(BellarelTrouble.AutoTest_SD, BellarelDescriptionEnum.AutomaticTest, 5),
                    new PossibleDamageElement(BellarelTrouble.AutoTest_SDT, BellarelDescriptionEnum.AutomaticTest, 6),
                    new PossibleDamageElement(BellarelTrouble.ZM, BellarelDescriptionEnum.AutomaticTest, 7),
                    new PossibleDamageElement(BellarelTrouble.FROST, BellarelDescriptionEnum.AutomaticTest, 8)
                };
            }
        }
    }
}
