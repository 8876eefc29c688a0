/*
 * Base device class for the Krypton variants that follow. Its node-based constructor forwards the
 * parent id and node to BellarelDevice and then sets NetworkType to 10; the parameterless
 * constructor does not.
 */
using Bellarel.Common.Nodes;
using Bellarel.Enums;
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    using System;

    using Logs.Enum;

    using Bellarel.Comunication.TCPFrame;

    /// <summary>
    /// Bellarel device object
    /// </summary>
    [Serializable]
    public class BellarelKryptonDevice : BellarelDevice
    {
        public BellarelKryptonDevice()
        {

        }


        public BellarelKryptonDevice(long parentId, Bellarel.Common.Nodes.BellarelDeviceNode n) : base(parentId, n)
        {
            NetworkType = 10;
        }
    }
}
