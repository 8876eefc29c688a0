/*
 * Declares a serializable, INotLicensed Polon6000Output subclass with no behavior of its own.
 * Config constructors forward Modbus settings with or without an out number. The XML constructor
 * reads the out number from xml.LogicalOutputNumber and keeps the description and name unchanged.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonOutputSAW6001 : Polon6000Output, INotLicensed
    {
        public PolonOutputSAW6001()
            : base()
        { }

        public PolonOutputSAW6001(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
            : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus)
        { }

        public PolonOutputSAW6001(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus)
                   : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus)
        { }

        public PolonOutputSAW6001(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Torlaren.Integrations.Polon.P6000.XmlPolonOutput xml)
            : base(name, nb, parentId, loopNb, ioType, xml)
        { }
    }
}
