/*
 * Declares a serializable, INotLicensed Polon6000Output subclass with constructors only. Unlike
 * some siblings, its XML constructor takes an explicit out number and uses the base overload that
 * strips line breaks and tabs from the XML description and appends it to the name.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonOutputIGNIS2500_6000 : Polon6000Output, INotLicensed
    {
        public PolonOutputIGNIS2500_6000()
            : base()
        { }

        public PolonOutputIGNIS2500_6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
            : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus)
        { }

        public PolonOutputIGNIS2500_6000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
                   : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus)
        { }

        public PolonOutputIGNIS2500_6000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Torlaren.Integrations.Polon.P6000.XmlPolonOutput xml)
            : base(name, nb, parentId, loopNb, outNb, ioType, xml)
        { }
    }
}
