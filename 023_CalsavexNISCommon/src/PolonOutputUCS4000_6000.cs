/*
 * Declares a serializable, INotLicensed Polon6000Output subclass with constructors only. Its XML
 * constructor passes xml.LogicalOutputNumber explicitly to the base overload that strips line
 * breaks and tabs from the description and appends it to the name. Siblings using the six-argument
 * XML constructor keep the name unchanged.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonOutputUCS4000_6000 : Polon6000Output, INotLicensed
    {
        public PolonOutputUCS4000_6000()
            : base()
        { }

        public PolonOutputUCS4000_6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
            : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus)
        { }

        public PolonOutputUCS4000_6000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
                   : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus)
        { }

        public PolonOutputUCS4000_6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Torlaren.Integrations.Polon.P6000.XmlPolonOutput xml)
            : base(name, nb, parentId, loopNb, xml.LogicalOutputNumber, ioType, xml)
        { }
    }
}
