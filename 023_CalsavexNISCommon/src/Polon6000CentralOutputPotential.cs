/*
 * Declares a serializable Polon6000Output subclass with no behavior of its own and no XML
 * constructor. Its constructors forward name, numbering, IO type and Modbus config unchanged, so
 * register decoding, commands and logging all come from the base class.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class Polon6000CentralOutputPotential : Polon6000Output
    {
        public Polon6000CentralOutputPotential()
            : base()
        { }

        public Polon6000CentralOutputPotential(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
            : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus)
        { }

        public Polon6000CentralOutputPotential(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
                   : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus)
        { }
    }
}
