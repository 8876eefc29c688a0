/*
 * Supplies the diagnostic catalogue for one Sentrax device kind. The node-based constructor only
 * forwards to BellarelSentraxDevice, which sets the network type. PossibleDiagnostics builds its
 * own Problem entries first and then appends whatever the base class offers.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using System.Xml.Serialization;
using Bellarel.Common.Nodes;

#endregion

namespace Calsavex.NIS.Common
{
    public class BellarelSentraxCMDevice : BellarelSentraxDevice
    {
        #region Constructors

        public BellarelSentraxCMDevice() { }

        public BellarelSentraxCMDevice(long parentId, BellarelDeviceNode n): base(parentId, n)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// XmlSerializer skips this property, so the list is never written to or read from XML; it
        /// is rebuilt on every read instead.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Eleven Problem entries whose third argument counts from 1 to 11 in the order
                // written. A new list is made on each get, so a caller may change it without
                // affecting later reads.
                var dummy = new List<PossibleDamageElement>
                {
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.BadAddress, Bellarel.Enums.BellarelDescriptionEnum.Problem, 1),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.BadAddress1, Bellarel.Enums.BellarelDescriptionEnum.Problem, 2),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.Problem, 3),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuFailure, Bellarel.Enums.BellarelDescriptionEnum.Problem, 4),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuOverheat, Bellarel.Enums.BellarelDescriptionEnum.Problem, 5),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.MemoryLow, Bellarel.Enums.BellarelDescriptionEnum.Problem, 6),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.PowerFail, Bellarel.Enums.BellarelDescriptionEnum.Problem, 7),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ConfigMismatch, Bellarel.Enums.BellarelDescriptionEnum.Problem, 8),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ProcFailure, Bellarel.Enums.BellarelDescriptionEnum.Problem, 9),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.TemperatureShutdown, Bellarel.Enums.BellarelDescriptionEnum.Problem, 10),
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.OutputOverload, Bellarel.Enums.BellarelDescriptionEnum.Problem, 11),
                };
                // Base entries go after the local ones, so the local eleven always lead; a base
                // entry for the same trouble is kept alongside, not merged.
                dummy.AddRange(base.PossibleDiagnostics);

                return dummy;
            }
        }

        #endregion
    }
}
