/*
 * Base class for the Sennet device types. Only the node constructor sets NetworkType to 5, after
 * the base constructor has run.
 */
using System;
using Newtonsoft.Json;
using Bellarel.Common.Nodes;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class BellarelSennetDevice : BellarelDevice
    {
        public BellarelSennetDevice() { }

        public BellarelSennetDevice(long parentId, BellarelDeviceNode n) : base(parentId, n)
        {
            NetworkType = 5;
        }
    }
}
