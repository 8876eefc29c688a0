/*
 * Base for numbered system elements, supplying defaults that derived types override: an empty
 * dictionary key, a MaxNb of 8 and an editable name.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SimpleElemWithNb : SystemElem
    {
        public int Nb { get; set; }


        public SimpleElemWithNb()  {}
        public SimpleElemWithNb(string name, int nb, long parentId)
                : base(name, parentId)
        {
            this.Nb = nb;
        }

        public virtual String DefaultNameDictionaryKey { get { return String.Empty; } }

        public virtual int MaxNb { get { return 8; } }

        public virtual bool NameIsEditable { get { return true; } }

    }
}
