/*
 * Silver TFDIDS device type whose diagnostic catalogue is only the nine unnumbered entries shared
 * by the Silver models. It has no numbered Problem entries and nothing from the base class. Log
 * types, states and orders are inherited unchanged.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using System.Xml.Serialization;
using Bellarel.Common.Nodes;

#endregion

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class BellarelSilverTFDIDSDevice : BellarelSilverDevice
    {
        #region Constructors

        public BellarelSilverTFDIDSDevice() { }

        public BellarelSilverTFDIDSDevice(long parentId, BellarelDeviceNode n): base(parentId, n) { }

        #endregion

        #region Properties

        /// <summary>
        /// Ignored by XmlSerializer; each get builds a new list, so a caller may modify the result
        /// freely.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // The ImpactOnFunctionality group of five, with CommLost among them. Since there
                // is no Problem group, CommLost is reported here only as an impact.
                PossibleDamageElement cpuOvertemperature = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuOvertemperature, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux1Error = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux1Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement aux2Error = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.Aux2Error, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement sflxBusError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.SFLXBusError, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);
                PossibleDamageElement commLost = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.ImpactOnFunctionality);

                // The PossiblyBecause group of four, created without numbers like the impact
                // group.
                PossibleDamageElement cpuloadOrOvertemp = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CpuLoad, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement loaderTimeout = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.LoaderTimeout, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement residentError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ResidentError, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);
                PossibleDamageElement configurationMismatch = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ConfigrationMismatch, Bellarel.Enums.BellarelDescriptionEnum.PossiblyBecause);

                // Nine entries, impacts first and then causes; any Problem entry for this model
                // would have to be added to this initializer.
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
                    configurationMismatch
                };

                return dummy;
            }
        }

        #endregion
    }
}
