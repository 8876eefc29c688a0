using System;
using System.Collections;

namespace Quasaren.Common.Base.DIO
{
    /// <summary>
    /// List of the digital inputs or outputs of a device.
    /// </summary>
    [Serializable]
    public class DigitalIOs : ArrayList
    {
        public int Add(DIO value)
        {
            return base.Add(value);
        }

        public new DIO this[int index]
        {
            get { return (DIO)base[index]; }
        }
    }
}
