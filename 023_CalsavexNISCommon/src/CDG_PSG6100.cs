/*
 * Declares a CDG detector element, CDG_PSG6100, and four detector variants derived from
 * CDG_PSG6000. None of them adds state. Each supplies a parameterless constructor and one that
 * passes name, register address and parent to its base, and the variants inherit Detector as their
 * ElemType from CDG_PSG6000.
 */
using Logs.Enum;
using Calsavex.NIS.Common;
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CDG_PSG6100 : CDGBaseElement
    {
        public override CDGElemType ElemType { get { return CDGElemType.Detector; } }

        public CDG_PSG6100() { }

        public CDG_PSG6100(string name, int regAddr, long parent) : base(name, regAddr, parent) { }
    }

    #region detectors 

    /// <summary>
    /// All four variants report the same ElemType, so telling them apart requires testing the
    /// class.
    /// </summary>
    [Serializable]
    public class CDG_PSG6000_6001 : CDG_PSG6000
    {
        public CDG_PSG6000_6001() { }

        public CDG_PSG6000_6001(string name, int regAddr, long parent) : base(name, regAddr, parent) { }
    }

    [Serializable]
    public class CDG_PSG6000_6002 : CDG_PSG6000
    {
        public CDG_PSG6000_6002() { }

        public CDG_PSG6000_6002(string name, int regAddr, long parent) : base(name, regAddr, parent) { }
    }    

    [Serializable]
    public class CDG_PSG6000_6003 : CDG_PSG6000
    {
        public CDG_PSG6000_6003() { }

        public CDG_PSG6000_6003(string name, int regAddr, long parent) : base(name, regAddr, parent) { }
    }

    [Serializable]
    public class CDG_PSG6000_6103 : CDG_PSG6000
    {
        public CDG_PSG6000_6103() { }

        public CDG_PSG6000_6103(string name, int regAddr, long parent) : base(name, regAddr, parent) { }
    }

    #endregion detectors
}
