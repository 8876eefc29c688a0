/*
 * Describes one Silver device model by what it can report. PossibleDiagnostics returns a fixed
 * catalogue of seventeen entries in three groups and, unlike the Sentrax devices, does not include
 * the base class's diagnostics. PossibleLogTypes and PossibleStates copy the base values unchanged
 * into new lists, so this model reports exactly what BellarelSilverDevice reports there. Orders
 * are inherited without an override.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Bellarel.Common.Nodes;

#endregion

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Serializable lets the .NET runtime serializers handle instances; the attribute is not
    /// inherited, which is why each derived Silver class carries it again.
    /// </summary>
    [System.Serializable]
    public class BellarelSilver161160 : BellarelSilverDevice
    {
        #region Constructors

        public BellarelSilver161160()
        {
        }

        public BellarelSilver161160(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {
        }

        #endregion

        #region Properties

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Five ImpactOnFunctionality entries, created without the third numeric argument
                // that the Problem entries carry.
                PossibleDamageElement cpuOvertemperature = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuOvertemperature, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux1Error = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux1Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux2Error = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux2Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement sflxBusError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.SFLXBusError, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement commLost = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);

                // Four PossiblyBecause entries, also unnumbered; the first of them holds the
                // CpuLoad trouble.
                PossibleDamageElement cpuloadOrOvertemp = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuLoad, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement loaderTimeout = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.LoaderTimeout, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement residentError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ResidentError, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement configurationMismatch = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ConfigrationMismatch, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);

                // Eight Problem entries numbered 1 to 8. CommLost appears here a second time with
                // a different description kind, so the catalogue lists it both as an impact and as
                // problem 1.
                PossibleDamageElement commLostProblem = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.Problem, 1);
                PossibleDamageElement freeMemory = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.FreeMemory, Bellarel.Enums.BellarelDescriptionEnum.Problem, 2);
                PossibleDamageElement addressBad = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.BadAddress, Bellarel.Enums.BellarelDescriptionEnum.Problem, 3);
                PossibleDamageElement memoryAllocationError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.MemoryAllocationError, Bellarel.Enums.BellarelDescriptionEnum.Problem, 4);
                PossibleDamageElement mainsAc = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.MainsAC, Bellarel.Enums.BellarelDescriptionEnum.Problem, 5);
                PossibleDamageElement diskFull = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.DiskFull, Bellarel.Enums.BellarelDescriptionEnum.Problem, 6);
                PossibleDamageElement configurationError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ConfigurationError, Bellarel.Enums.BellarelDescriptionEnum.Problem, 7);
                PossibleDamageElement eEProm = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.EEPROM, Bellarel.Enums.BellarelDescriptionEnum.Problem, 8);

                // The order is impact group, then cause group, then problems: seventeen items in
                // all. base.PossibleDiagnostics is not consulted, so any base entries are absent
                // for this model.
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
                    addressBad,
                    memoryAllocationError,
                    mainsAc,
                    diskFull,
                    configurationError,
                    eEProm
                };

                return dummy;
            }
        }

        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // A new list holding the base log types, so a caller that edits the result leaves
                // the base collection untouched.
                List<LogType> result = new List<LogType>();
                result.AddRange(base.PossibleLogTypes);

                return result;
            }
        }

        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Same pass-through as PossibleLogTypes: the base states are copied into a fresh
                // list with nothing added or removed.
                List<State> result = new List<State>();
                result.AddRange(base.PossibleStates);
                return result;
            }
        }

        #endregion
    }
}
