/*
 * Silver FFP400 device type that supplies a sixteen-entry diagnostic catalogue and inherits
 * everything else. It reuses the nine unnumbered impact and cause entries common to the Silver
 * models, then adds seven numbered Problem entries of its own. The base class diagnostics are not
 * appended.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using System.Xml.Serialization;
using Bellarel.Common.Nodes;

#endregion

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class BellarelSilverFFP400 : BellarelSilverDevice
    {
        #region Constructors

        public BellarelSilverFFP400() { }

        public BellarelSilverFFP400(long parentId, BellarelDeviceNode n): base(parentId, n) { }

        #endregion

        #region Properties

        /// <summary>
        /// Not serialized to XML and rebuilt on each get.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // The unnumbered ImpactOnFunctionality group, CommLost included; in this model
                // CommLost has no Problem entry.
                PossibleDamageElement cpuOvertemperature = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuOvertemperature, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux1Error = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux1Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux2Error = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux2Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement sflxBusError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.SFLXBusError, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement commLost = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);

                // The unnumbered PossiblyBecause group of four, with the CpuLoad entry first.
                PossibleDamageElement cpuloadOrOvertemp = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuLoad, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement loaderTimeout = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.LoaderTimeout, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement residentError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ResidentError, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement configurationMismatch = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ConfigrationMismatch, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);

                // Problem numbering here starts with FreeMemory at 1, not with CommLost as in the
                // 161160 and BR100 models. The same trouble can therefore carry a different number
                // per model: FreeMemory is 2 there and 1 here.
                PossibleDamageElement freeMemory = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.FreeMemory, Bellarel.Enums.BellarelDescriptionEnum.Problem, 1);
                PossibleDamageElement addressBad = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.BadAddress, Bellarel.Enums.BellarelDescriptionEnum.Problem, 2);
                // Power-related entries take 3 through 6: CapacitorLow 3, BackupPower 4,
                // BatteryLow 5 and MainsAC 6; EEPROM ends the range at 7.
                PossibleDamageElement capacitorLow = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CapacitorLow, Bellarel.Enums.BellarelDescriptionEnum.Problem, 3);
                PossibleDamageElement backupPower = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.BackupPower, Bellarel.Enums.BellarelDescriptionEnum.Problem, 4);
                PossibleDamageElement batteryLow  = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.BatteryLow, Bellarel.Enums.BellarelDescriptionEnum.Problem, 5);
                PossibleDamageElement mainsAc     = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.MainsAC, Bellarel.Enums.BellarelDescriptionEnum.Problem, 6);
                PossibleDamageElement eEProm      = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.EEPROM, Bellarel.Enums.BellarelDescriptionEnum.Problem, 7);

                // Sixteen entries: five impacts, four causes, and seven problems numbered 1 to 7,
                // in that order.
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
                    freeMemory,
                    addressBad,
                    capacitorLow,
                    backupPower,
                    batteryLow,
                    mainsAc,
                    eEProm
                };

                return dummy;
            }
        }

        #endregion
    }
}
