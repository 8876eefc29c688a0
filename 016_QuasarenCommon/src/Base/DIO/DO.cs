/*
 * Digital output element: marks itself as an output and can bind to a device with an index.
 */
using System;

namespace Quasaren.Common.Base.DIO
{
    [Serializable]
    public class DO : DIO
    {
        public DO() : base()
        {
            IOType = DIOType.Output;
        }

        public DO(Quasaren.Common.Interfaces.Devices.IDevice dev, int id) : this()
        {
            this.id = id;
            this.Dev = dev;
        }
    }
}
