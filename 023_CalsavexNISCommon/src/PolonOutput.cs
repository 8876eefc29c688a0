/*
 * Declares the concrete Polon-6000 output module types. Each is a Polon6000Output that adds no
 * members of its own and only forwards its constructors to the base class. Every class offers the
 * same construction paths: a parameterless constructor for serialization, one from a Modbus
 * element configuration, and one from an XmlPolonOutput. Because all state, log and command
 * behaviour lives in Polon6000Output, the concrete class is what tells these modules apart.
 */
using System;
using System.Xml.Serialization;

using Logs.Enum;



using Utilities;

using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;

namespace Calsavex.NIS.Common {
    /// <summary>
    /// Модуль оповещения Polon-PZB6000
    /// </summary>
    [Serializable()]
    public class PolonOutputPZB6000 : Polon6000Output, INotLicensed {
        /// <summary>
        /// Parameterless constructor needed by XmlSerializer to rebuild the element from saved
        /// configuration. It adds nothing to the base parameterless constructor.
        /// </summary>
        public PolonOutputPZB6000() {
        }

        /// <summary>
        /// Overload without an output number. Every argument, the Modbus configuration included, is
        /// passed unchanged to Polon6000Output.
        /// </summary>
        public PolonOutputPZB6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus) {
        }

        /// <summary>
        /// Adds outNb to the previous overload and passes it on with the other arguments.
        /// </summary>
        public PolonOutputPZB6000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus) {
        }

        /// <summary>
        /// Builds the element from an XmlPolonOutput instead of a Config6000ElemModbus. What is
        /// read from the XML is decided by the base constructor.
        /// </summary>
        public PolonOutputPZB6000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, XmlPolonOutput xml) : base(name, nb, parentId, loopNb, outNb, ioType, xml) {
        }
    }

    /// <summary>
    /// Модуль релейного выхода CDG6000
    /// </summary>
    [Serializable()]
    public class PolonOutput6000CDG6000 : Polon6000Output, INotLicensed {
        /// <summary>
        /// As with every class in this file, the empty body means that only the base defaults apply
        /// after deserialization.
        /// </summary>
        public PolonOutput6000CDG6000() {
        }

        /// <summary>
        /// Forwards to the base Modbus overload without an output number.
        /// </summary>
        public PolonOutput6000CDG6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus) {
        }

        public PolonOutput6000CDG6000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus) {
        }

        /// <summary>
        /// XML-based construction, with loop and output numbers given alongside the XmlPolonOutput.
        /// </summary>
        public PolonOutput6000CDG6000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, XmlPolonOutput xml) : base(name, nb, parentId, loopNb, outNb, ioType, xml) {
        }
    }

    /// <summary>
    /// Модуль релейного выхода CDG6000S
    /// </summary>
    [Serializable()]
    public class PolonOutput6000SmallCDG6000 : Polon6000Output, INotLicensed {
        /// <summary>
        /// Same construction paths as the full-size relay module above, under a separate type.
        /// </summary>
        public PolonOutput6000SmallCDG6000() {
        }

        public PolonOutput6000SmallCDG6000(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus) {
        }

        /// <summary>
        /// Modbus overload with an output number, forwarded as is.
        /// </summary>
        public PolonOutput6000SmallCDG6000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus) {
        }

        public PolonOutput6000SmallCDG6000(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, XmlPolonOutput xml) : base(name, nb, parentId, loopNb, outNb, ioType, xml) {
        }
    }

    /// <summary>
    /// Модуль выхода центрального модуля
    /// </summary>
    [Serializable()]
    public class Polon6000CentralModuleOutput : Polon6000Output, INotLicensed {

        /// <summary>
        /// Parameterless constructor kept for serialization.
        /// </summary>
        public Polon6000CentralModuleOutput() {
        }

        /// <summary>
        /// Modbus configuration overload without an output number.
        /// </summary>
        public Polon6000CentralModuleOutput(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus) {
        }

        public Polon6000CentralModuleOutput(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus) {
        }

        /// <summary>
        /// This class's XML overload takes no outNb and uses the base XML constructor without an
        /// output number.
        /// </summary>
        public Polon6000CentralModuleOutput(string name, int nb, long parentId, int loopNb, PolonIOType ioType, XmlPolonOutput xmlOutput) : base(name, nb, parentId, loopNb, ioType, xmlOutput) {
        }
    }

    /// <summary>
    /// Модуль распознавания СУО
    /// </summary>
    [Serializable()]
    public class Polon6000SAB6001_6000Output : Polon6000Output, INotLicensed {

        public Polon6000SAB6001_6000Output() {
        }

        /// <summary>
        /// Forwards name, number, parent, loop, I/O type and Modbus configuration to the base
        /// class.
        /// </summary>
        public Polon6000SAB6001_6000Output(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus) {
        }

        public Polon6000SAB6001_6000Output(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus) {
        }

        /// <summary>
        /// Built from XmlPolonOutput through the base XML overload that takes no output number.
        /// </summary>
        public Polon6000SAB6001_6000Output(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, XmlPolonOutput xmlOutput) : base(name, nb, parentId, loopNb, ioType, xmlOutput) {
        }
    }

    /// <summary>
    /// Модуль распознавания СУО
    /// </summary>
    [Serializable()]
    public class Polon6000SAB6006_6000Output : Polon6000Output, INotLicensed {

        public Polon6000SAB6006_6000Output() {
        }

        /// <summary>
        /// Same Modbus overload as the other output types, with the arguments passed through
        /// unchanged.
        /// </summary>
        public Polon6000SAB6006_6000Output(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus) {
        }

        public Polon6000SAB6006_6000Output(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus) {
        }

        public Polon6000SAB6006_6000Output(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, XmlPolonOutput xmlOutput) : base(name, nb, parentId, loopNb, ioType, xmlOutput) {
        }
    }

    /// <summary>
    /// Модуль выхода SAW-01. Выход оповещения
    /// </summary>
    [Serializable()]
    public class PolonOutput6000SAW3001 : Polon6000Output, INotLicensed {
        /// <summary>
        /// Parameterless constructor for serialization. It sets nothing of its own.
        /// </summary>
        public PolonOutput6000SAW3001() {
        }

        public PolonOutput6000SAW3001(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus) {
        }

        public PolonOutput6000SAW3001(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus) {
        }

        /// <summary>
        /// XML-based construction with loop and output numbers passed to the base class.
        /// </summary>
        public PolonOutput6000SAW3001(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, XmlPolonOutput xml) : base(name, nb, parentId, loopNb, outNb, ioType, xml) {
        }
    }

    /// <summary>
    /// Модуль выхода SAW-06. Выход оповещения
    /// </summary>
    [Serializable()]
    public class PolonOutput6000SAW3006 : Polon6000Output, INotLicensed {
        public PolonOutput6000SAW3006() {
        }

        /// <summary>
        /// Modbus overload without an output number.
        /// </summary>
        public PolonOutput6000SAW3006(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus) {
        }

        public PolonOutput6000SAW3006(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus) {
        }

        /// <summary>
        /// Builds from XmlPolonOutput with loop and output numbers.
        /// </summary>
        public PolonOutput6000SAW3006(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, XmlPolonOutput xml) : base(name, nb, parentId, loopNb, outNb, ioType, xml) {
        }
    }

    /// <summary>
    /// Модуль выхода SAB-01. Выход оповещения
    /// </summary>
    [Serializable()]
    public class PolonOutput6000SAB3001 : Polon6000Output, INotLicensed {
        public PolonOutput6000SAB3001() {
        }

        /// <summary>
        /// Passes its Modbus configuration straight to Polon6000Output.
        /// </summary>
        public PolonOutput6000SAB3001(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus) {
        }

        public PolonOutput6000SAB3001(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus) {
        }

        public PolonOutput6000SAB3001(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, XmlPolonOutput xml) : base(name, nb, parentId, loopNb, outNb, ioType, xml) {
        }
    }

    /// <summary>
    /// Модуль выхода SAB-06. Выход оповещения
    /// </summary>
    [Serializable()]
    public class PolonOutput6000SAB3006 : Polon6000Output, INotLicensed {
        /// <summary>
        /// Parameterless constructor for serialization.
        /// </summary>
        public PolonOutput6000SAB3006() {
        }

        public PolonOutput6000SAB3006(string name, int nb, long parentId, int loopNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, ioType, config6000ElemModbus) {
        }

        /// <summary>
        /// Modbus overload with an output number, forwarded unchanged.
        /// </summary>
        public PolonOutput6000SAB3006(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, Config6000ElemModbus config6000ElemModbus) : base(name, nb, parentId, loopNb, outNb, ioType, config6000ElemModbus) {
        }

        /// <summary>
        /// XML overload with loop and output numbers. The base class decides which XML fields are
        /// used.
        /// </summary>
        public PolonOutput6000SAB3006(string name, int nb, long parentId, int loopNb, int outNb, PolonIOType ioType, XmlPolonOutput xml) : base(name, nb, parentId, loopNb, outNb, ioType, xml) {
        }
    }
}
