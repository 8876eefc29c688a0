using System;

namespace Quasaren.Forms.NBase_GUI.Controls
{
    /// <summary>
    /// Direction of an NTimeSet step: true after an up click, false after a down click.
    /// </summary>
    public class NTimeSetEventArgs : EventArgs
    {
        public NTimeSetEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }
}
