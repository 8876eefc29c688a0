/*
 * Silver BR100RX device type whose only behaviour of its own is a fixed diagnostic catalogue of
 * twenty entries. The catalogue uses the same three groups as the other Silver models:
 * ImpactOnFunctionality, PossiblyBecause and numbered Problem. Its first eleven entries match
 * those of BellarelSilver161160. The base class's diagnostics are not added, and log types, states
 * and orders are inherited unchanged.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using System.Xml.Serialization;
using Bellarel.Common.Nodes;

#endregion

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class BellarelSilverBR100RXDevice: BellarelSilverDevice
    {
        #region Constructors

        public BellarelSilverBR100RXDevice() { }

        /// <summary>
        /// Forwards to BellarelSilverDevice, which sets NetworkType to the silver connectivity
        /// type.
        /// </summary>
        public BellarelSilverBR100RXDevice(long parentId, BellarelDeviceNode n) : base(parentId, n) { }

        #endregion

        #region Properties

        /// <summary>
        /// Rebuilt on every get and kept out of XML by XmlIgnore, so changes to a returned list are
        /// not seen by the next read.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Five unnumbered ImpactOnFunctionality entries, with CommLost among them.
                PossibleDamageElement cpuOvertemperature = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuOvertemperature, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux1Error = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux1Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux2Error = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux2Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement sflxBusError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.SFLXBusError, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement commLost = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);

                // The same four PossiblyBecause entries used by the 161160, BR100TX, FFP400, NIU
                // and TFDIDS models.
                PossibleDamageElement cpuloadOrOvertemp = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuLoad, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement loaderTimeout = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.LoaderTimeout, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement residentError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ResidentError, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement configurationMismatch = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ConfigrationMismatch, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);

                // Eleven Problem entries numbered 1 to 11 in declaration order. CommLost is
                // problem 1 as well as an impact entry, and EEPROM closes the range at 11.
                PossibleDamageElement commLostProblem = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.Problem, 1);
                PossibleDamageElement freeMemory = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.FreeMemory, Bellarel.Enums.BellarelDescriptionEnum.Problem, 2);
                PossibleDamageElement flashError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.FlashError, Bellarel.Enums.BellarelDescriptionEnum.Problem, 3);
                PossibleDamageElement capacitorCharge = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CapacitorCharge, Bellarel.Enums.BellarelDescriptionEnum.Problem, 4);
                PossibleDamageElement capacitorHigh = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CapacitorHigh, Bellarel.Enums.BellarelDescriptionEnum.Problem, 5);
                PossibleDamageElement lowBattery = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.LowBattery, Bellarel.Enums.BellarelDescriptionEnum.Problem, 6);
                PossibleDamageElement badCharger = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.BadCharger, Bellarel.Enums.BellarelDescriptionEnum.Problem, 7);
                PossibleDamageElement badBattery = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.BadBattery, Bellarel.Enums.BellarelDescriptionEnum.Problem, 8);
                PossibleDamageElement input5Undercurrent = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Input5Undercurrent, Bellarel.Enums.BellarelDescriptionEnum.Problem, 9);
                PossibleDamageElement outputOvertemperature = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.OutputOvertemperature, Bellarel.Enums.BellarelDescriptionEnum.Problem, 10);
                PossibleDamageElement eEProm = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.EEPROM, Bellarel.Enums.BellarelDescriptionEnum.Problem, 11);

                // Twenty entries: indices 0–4 are impacts, 5–8 are causes and 9–19 are problems 1
                // to 11. A variable created above but left out of this initializer would never be
                // returned.
                var dummy = new List<PossibleDamageElement>
                {
                    cpuOvertemperature,
                    aux1Error,
                    aux2Error,
                    sflxBusError,
                    commLost,
                    cpuloadOrOvertemp,
                    loaderTimeout,
                    residentError,
                    configurationMismatch,
                    commLostProblem,
                    freeMemory,
                    flashError,
                    capacitorCharge,
                    capacitorHigh,
                    lowBattery,
                    badCharger,
                    badBattery,
                    input5Undercurrent,
                    outputOvertemperature,
                    eEProm
                };

                return dummy;
            }
        }

        #endregion
    }
}
