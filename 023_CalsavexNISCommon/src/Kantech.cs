/*
 * Declares six serializable server classes that add nothing to KantechServer6Base. Each one only
 * forwards its constructors, so every subclass keeps the base class's fields and behaviour and
 * differs only in its type.
 */
using Logs.Enum;
using Calsavex.NIS.Common;
using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The parameterless constructor lets a serializer create an empty instance first and set its
    /// properties afterwards. The five-argument constructor hands name, tag, address and
    /// credentials straight to the base class.
    /// </summary>
    [Serializable]
    public class KantechServer6 : KantechServer6Base
    {
        public KantechServer6()
        { }
        public KantechServer6(string name, int tag, string ip, string login, string pass) : base(name, tag, ip, login, pass)
        { }
    }

    [Serializable]
    public class KantechServer6034 : KantechServer6Base
    {
        public KantechServer6034()
        { }
        public KantechServer6034(string name, int tag, string ip, string login, string pass) : base(name, tag, ip, login, pass)
        { }
    }

    [Serializable]
    public class KantechServer6153 : KantechServer6Base
    {
        public KantechServer6153()
        { }
        public KantechServer6153(string name, int tag, string ip, string login, string pass) : base(name, tag, ip, login, pass)
        { }
    }

    [Serializable]
    public class KantechServer6163 : KantechServer6Base
    {
        public KantechServer6163()
        { }
        public KantechServer6163(string name, int tag, string ip, string login, string pass) : base(name, tag, ip, login, pass)
        { }
    }

    [Serializable]
    public class KantechServer6342 : KantechServer6Base
    {
        public KantechServer6342()
        { }
        public KantechServer6342(string name, int tag, string ip, string login, string pass) : base(name, tag, ip, login, pass)
        { }
    }

    [Serializable]
    public class KantechServer6354 : KantechServer6Base
    {
        public KantechServer6354()
        { }
        public KantechServer6354(string name, int tag, string ip, string login, string pass) : base(name, tag, ip, login, pass)
        { }
    }
}
