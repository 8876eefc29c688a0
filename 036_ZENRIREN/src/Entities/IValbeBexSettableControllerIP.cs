/*
 * A settable controller plus an IP address string and a port number.
 */
using System;

namespace ZENRIREN.Entities
{
    public interface IValbeBexSettableControllerIP : IValbeBexSettableController
    {
        string IP { get; set; }
        Int32 PortNb { get; set; }
    }
}
