/*
 * Sentrax LTM device type whose only addition to the base class is a diagnostic list led by a
 * single communication-loss Problem entry.
 */
#region USING DIRECTIVES

using System.Collections.Generic;
using System.Xml.Serialization;
using Bellarel.Common.Nodes;

#endregion

namespace Calsavex.NIS.Common
{
    public class BellarelSentraxLTMDevice : BellarelSentraxDevice
    {
        #region Constructors

        public BellarelSentraxLTMDevice() { }

        public BellarelSentraxLTMDevice(long parentId, BellarelDeviceNode n): base(parentId, n)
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
                // One CommLost Problem entry numbered 1, followed by the base entries; the list is
                // built anew on every get, and XmlSerializer ignores the property.
                var dummy = new List<PossibleDamageElement>
                {
                    new PossibleDamageElement(Bellarel.Enums.BellarelTrouble.CommLost, Bellarel.Enums.BellarelDescriptionEnum.Problem, 1)
                };
                dummy.AddRange(base.PossibleDiagnostics);

                return dummy;
            }
        }

        #endregion
    }
}
