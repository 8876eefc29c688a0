/*
 * A serializable CDG element reporting itself as a detector, with constructors that pass name,
 * register address and parent to the base.
 */
using Logs.Enum;
using Calsavex.NIS.Common;
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CDG_PSG6000 : CDGBaseElement
    {
        public override CDGElemType ElemType { get { return CDGElemType.Detector; } }

        public CDG_PSG6000() { }

        public CDG_PSG6000(string name, int regAddr, long parent) : base(name, regAddr, parent) { }
    }
}
