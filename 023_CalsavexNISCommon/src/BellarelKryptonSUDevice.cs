/*
 * Krypton SU device that only overrides the list of diagnostics it can report. Construction is
 * passed unchanged to BellarelKryptonDevice, so the node-based constructor still sets NetworkType
 * to 10.
 */
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelKryptonSUDevice : BellarelKryptonDevice
    {
        public BellarelKryptonSUDevice()
        {

        }
        public BellarelKryptonSUDevice(long parentId, Bellarel.Common.Nodes.BellarelDeviceNode n) : base(parentId, n)
        {
        }

        /// <summary>
        /// Excluded from XML serialization and tagged with the comparison-ignore attribute, since
        /// the getter computes the list rather than storing it.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // A new list is built on every read, so callers can change the result without
                // affecting later reads. It holds 15 entries: five ConfSus entries without a
                // number, then ten AutomaticTest entries numbered 1 to 10 in order. AutoTest_DCA
                // appears twice, once under ConfSus and once as AutomaticTest entry 1, so two
                // entries share that trouble value.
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
                    new PossibleDamageElement(BellarelTrouble.SENSOR_WITHOUT_RANGES, BellarelDescriptionEnum.AutomaticTest, 8),
                    new PossibleDamageElement(BellarelTrouble.FROST, BellarelDescriptionEnum.AutomaticTest, 9),
                    new PossibleDamageElement(BellarelTrouble.ESD, BellarelDescriptionEnum.AutomaticTest, 10)
                };
            }
        }
    }
}
