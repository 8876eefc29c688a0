/*
 * Silver BR100TX device type defined solely by its diagnostic catalogue. The getter returns the
 * same twenty entries as BellarelSilverBR100RXDevice, in the same order and with the same Problem
 * numbers 1 to 11. A change meant for both models therefore has to be made in both classes. Base
 * diagnostics are not appended, and log types, states and orders come unchanged from the base
 * classes.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using System.Xml.Serialization;
using Bellarel.Common.Nodes;

#endregion

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class BellarelSilverBR100TXDevice : BellarelSilverDevice
    {
        #region Constructors

        public BellarelSilverBR100TXDevice()  {  }

        /// <summary>
        /// Forwards to BellarelSilverDevice, which sets NetworkType to silver; the parameterless
        /// constructor does not set it.
        /// </summary>
        public BellarelSilverBR100TXDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)  {  }

        #endregion

        #region Properties

        /// <summary>
        /// A computed property excluded from XML serialization; each read builds and returns a new
        /// list.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Five ImpactOnFunctionality entries, with no number argument.
                PossibleDamageElement cpuOvertemperature = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuOvertemperature, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux1Error          = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux1Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux2Error          = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux2Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement sflxBusError       = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.SFLXBusError, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement commLost           = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);

                // Four PossiblyBecause entries, also without numbers. The configuration entry uses
                // the ConfigrationMismatch trouble, while the distinct ConfigurationError trouble
                // appears in other models as a Problem entry.
                PossibleDamageElement cpuloadOrOvertemp  = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuLoad, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement loaderTimeout      = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.LoaderTimeout, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement residentError      = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ResidentError, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement configurationMismatch = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ConfigrationMismatch, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);

                // Problem entries numbered 1 to 11. Worked check: CommLost is 1, LowBattery 6 and
                // EEPROM 11, with no gaps or repeats in between.
                PossibleDamageElement commLostProblem    = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.Problem, 1);
                PossibleDamageElement freeMemory         = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.FreeMemory, Bellarel.Enums.BellarelDescriptionEnum.Problem, 2);
                PossibleDamageElement flashError         = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.FlashError, Bellarel.Enums.BellarelDescriptionEnum.Problem, 3);
                PossibleDamageElement capacitorCharge    = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CapacitorCharge, Bellarel.Enums.BellarelDescriptionEnum.Problem, 4);
                PossibleDamageElement capacitorHigh      = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CapacitorHigh, Bellarel.Enums.BellarelDescriptionEnum.Problem, 5);
                PossibleDamageElement lowBattery         = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.LowBattery, Bellarel.Enums.BellarelDescriptionEnum.Problem, 6);
                PossibleDamageElement badCharger         = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.BadCharger, Bellarel.Enums.BellarelDescriptionEnum.Problem, 7);
                PossibleDamageElement badBattery         = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.BadBattery, Bellarel.Enums.BellarelDescriptionEnum.Problem, 8);
                PossibleDamageElement input5Undercurrent = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Input5Undercurrent, Bellarel.Enums.BellarelDescriptionEnum.Problem, 9);
                PossibleDamageElement outputOvertemperature = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.OutputOvertemperature, Bellarel.Enums.BellarelDescriptionEnum.Problem, 10);
                PossibleDamageElement eEProm             = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.EEPROM, Bellarel.Enums.BellarelDescriptionEnum.Problem, 11);

                // Returned in the order impacts, causes, problems: twenty items, with CommLost
                // present twice under different description kinds.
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
