using System;
using System.Collections;

namespace Quasaren.Common.Base.DIO
{
    /// <summary>
    /// List of the digital inputs or outputs of a device.
    /// </summary>
    [Serializable]
    public class DigitalIOs : CollectionBase
    {
        public int Add(DIO value)
        {
            return List.Add(value);
        }

        public DIO this[int index]
        {
            get { return (DIO)List[index]; }
        }
    }
}
