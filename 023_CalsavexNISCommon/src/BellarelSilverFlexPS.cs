/*
 * Silver FlexPS device type with pass-through log types and states and a short diagnostic
 * catalogue. Unlike the other Silver models that override diagnostics, its catalogue holds only
 * numbered Problem entries. It has none of the shared ImpactOnFunctionality or PossiblyBecause
 * entries and nothing from the base class.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Bellarel.Common.Nodes;

#endregion

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class BellarelSilverFlexPS : BellarelSilverDevice
    {
        #region Properties        

        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The base log types are copied into a new list unchanged; PossibleStates below
                // does the same for states.
                List<LogType> result = new List<LogType>();
                result.AddRange(base.PossibleLogTypes);

                return result;
            }
        }

        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> result = new List<State>();
                result.AddRange(base.PossibleStates);
                return result;
            }
        }

        #endregion

        #region Constructors

        public BellarelSilverFlexPS() { }

        public BellarelSilverFlexPS(long parentId, BellarelDeviceNode n): base(parentId, n) { }

        #endregion

        #region Properties

        /// <summary>
        /// Skipped by XmlSerializer and computed on every get.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override List<PossibleDamageElement> PossibleDiagnostics
        {
            get
            {
                // Seven Problem entries numbered 1 to 7. They match the 161160 Problem list
                // without DiskFull, so ConfigurationError and EEPROM shift from 7 and 8 there to 6
                // and 7 here.
                PossibleDamageElement commLost           = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.Problem, 1);
                PossibleDamageElement freeMemory         = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.FreeMemory, Bellarel.Enums.BellarelDescriptionEnum.Problem, 2);
                PossibleDamageElement addressBad         = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.BadAddress, Bellarel.Enums.BellarelDescriptionEnum.Problem, 3);
                PossibleDamageElement memoryAllocationError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.MemoryAllocationError, Bellarel.Enums.BellarelDescriptionEnum.Problem, 4);
                PossibleDamageElement mainsAc            = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.MainsAC, Bellarel.Enums.BellarelDescriptionEnum.Problem, 5);
                PossibleDamageElement configurationError = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.ConfigurationError, Bellarel.Enums.BellarelDescriptionEnum.Problem, 6);
                PossibleDamageElement eEProm             = new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.EEPROM, Bellarel.Enums.BellarelDescriptionEnum.Problem, 7);

                // Returned in numbering order with CommLost first; CommLost appears only once
                // because there is no ImpactOnFunctionality group.
                var dummy = new List<PossibleDamageElement>
                {
                    commLost,
                    freeMemory,
                    addressBad,
                    memoryAllocationError,
                    mainsAc,
                    configurationError,
                    eEProm
                };

                return dummy;
            }
        }
        #endregion
    }
}
