/*
 * Silver NIU device type defined by its diagnostic catalogue, which combines the nine shared
 * impact and cause entries with numbered Problem entries. Two of those entries carry a list of
 * numbers instead of one, so fifteen entries cover the numbers 1 to 12. Base diagnostics are not
 * appended, and everything else is inherited.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using System.Xml.Serialization;
using Bellarel.Common.Nodes;

#endregion

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class BellarelSilverNIUDevice : BellarelSilverDevice
    {
        #region Constructors

        public BellarelSilverNIUDevice()
        {

        }

        public BellarelSilverNIUDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Excluded from XML serialization and rebuilt on each get.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // The unnumbered ImpactOnFunctionality entries shared with the other Silver
                // models.
                PossibleDamageElement cpuOvertemperature = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuOvertemperature, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux1Error = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux1Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux2Error = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux2Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement sflxBusError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.SFLXBusError, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement commLost = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);

                // The unnumbered PossiblyBecause entries, the same four as in the other Silver
                // models.
                PossibleDamageElement cpuloadOrOvertemp = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuLoad, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement loaderTimeout = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.LoaderTimeout, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement residentError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ResidentError, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement configurationMismatch = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ConfigrationMismatch, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);

                // Single-numbered Problem entries 1 to 4: SensorOverDraw5 is 1, SensorShort5 is 2,
                // MainsAC is 3 and CommLinkError is 4.
                PossibleDamageElement sensorOverDraw5 = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.SensorOverDraw5, Bellarel.Enums.BellarelDescriptionEnum.Problem, 1);
                PossibleDamageElement sensorShort5 = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.SensorShort5, Bellarel.Enums.BellarelDescriptionEnum.Problem, 2);
                PossibleDamageElement mainsAc = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.MainsAC, Bellarel.Enums.BellarelDescriptionEnum.Problem, 3);
                PossibleDamageElement commLinkError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLinkError, Bellarel.Enums.BellarelDescriptionEnum.Problem, 4);
                // This overload takes a list of numbers. SensorOverDraw covers the odd numbers 5,
                // 7, 9 and 11, and SensorShort covers the even ones 6, 8, 10 and 12. From 5 upward
                // the two troubles alternate, and each number from 1 to 12 is used exactly once.
                PossibleDamageElement sensorOverDraw = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.SensorOverDraw, Bellarel.Enums.BellarelDescriptionEnum.Problem, new List<int>() { 5, 7, 9, 11 });
                PossibleDamageElement sensorShort = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.SensorShort, Bellarel.Enums.BellarelDescriptionEnum.Problem, new List<int>() { 6, 8, 10, 12 });

                // Fifteen entries in all: nine unnumbered, four single-numbered and two
                // multi-numbered. Number 1 belongs to SensorOverDraw5, not to CommLost.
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
                    sensorOverDraw5,
                    sensorShort5,
                    mainsAc,
                    commLinkError,
                    sensorOverDraw,
                    sensorShort
                };

                return dummy;
            }
        }

        #endregion
    }
}
