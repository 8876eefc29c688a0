/*
 * Common base for Silver devices; the node-based constructor stores the silver connectivity type
 * as an int in NetworkType, and the parameterless one does not.
 */
#region USING DIRECTIVES

using Bellarel.Common.Nodes;

#endregion

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class BellarelSilverDevice : BellarelDevice
    {
        #region Constructors

        public BellarelSilverDevice() { }

        public BellarelSilverDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {
            NetworkType = (int)Bellarel.Enums.ConectivityType.silver;
        }


        #endregion
    }
}
