/*
 * Typed list of digital outputs, with attributes that give it a string converter and a UI type
 * editor for property editing.
 */
using System;

namespace Quasaren.Common.Base.DIO
{
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(Quasaren.Common.CtrlsProperty.DIOStringConverter))]
    [System.ComponentModel.Editor(
        typeof(Quasaren.Common.CtrlsProperty.DIOsUIEditor),
        typeof(System.Drawing.Design.UITypeEditor))
    ]
    public class DigitalOutputs : Quasaren.Common.Base.DIO.DigitalIOs
    {
        public int Add(DO value)
        {
            return base.Add(value);
        }

        /// <summary>
        /// Uses as, so an element that is not a DO reads as null.
        /// </summary>
        public DO this[int index]
        {
            get { return base[index] as DO; }
        }
    }
}
