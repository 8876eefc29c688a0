/*
 * Common base for Sentrax devices; the node-based constructor stores the sentrax connectivity type
 * as an int in NetworkType, and the parameterless one does not set it.
 */
#region USING DIRECTIVES

using Bellarel.Common.Nodes;

#endregion

namespace Calsavex.NIS.Common
{
    public class BellarelSentraxDevice : BellarelDevice
    {
        #region Constructors

        public BellarelSentraxDevice() { }

        public BellarelSentraxDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {
            NetworkType = (int)Bellarel.Enums.ConectivityType.sentrax;
        }

        #endregion
    }
}
