/*
 * Named integer quality entry for list-box property editing. It adds only an int-typed Val that
 * hides the base object Val, so the cast fails if the stored value is not a boxed int.
 */
using System;
using System.ComponentModel;

namespace Quasaren.Common.Base.Config
{
    /// <summary>
    /// Qulity description with ToString for representation.
    /// </summary>
    [Serializable]
    [Editor(typeof(global::Quasaren.Common.CtrlsProperty.ListBoxUIEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public class Quality : ValueDescObj
    {
        public Quality()
        {
        }

        public Quality(string name, int val) : base(name, val)
        {
        }

        public new int Val
        {
            get { return (int) val; }
        }
    }
}
