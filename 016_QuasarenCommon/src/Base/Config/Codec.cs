/*
 * Named integer codec entry for list-box property editing, with its display text and sort order
 * both taken from the name. The owner constructor also sets the inherited parent link, and
 * CompareTo orders codecs alphabetically by name.
 */
using System;
using System.ComponentModel;

namespace Quasaren.Common.Base.Config
{
    /// <summary>
    /// Codec description with ToString for representation.
    /// </summary>
    [Serializable]
    [Editor(typeof(global::Quasaren.Common.CtrlsProperty.ListBoxUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class Codec : ValueDescObj
    {
        public Codec()
        {
        }

        public Codec(string name, int val) : base(name, val)
        {
        }

        public Codec(CodecCollection owner, string name, int val) : base(name, val)
        {
            this.parent = owner;
        }

        public override string ToString()
        {
            return name;
        }

        public new int Val
        {
            get { return (int) val; }
        }

        /// <summary>
        /// Another Codec is compared by a culture-sensitive comparison of the names, and any other
        /// argument, including null, returns 0.
        /// </summary>
        public override int CompareTo(object obj)
        {
            int res = 0;
            if (obj is Codec)
            {
                var other = (ValueDescObj) obj;
                res = Name.CompareTo(other.Name);
            }

            return res;
        }
    }
}
