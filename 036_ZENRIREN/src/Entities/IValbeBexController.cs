/*
 * Controller contract that adds an address, a password and element counts to a settable element.
 * SET_TYPE_CONTROLLER packs DoorCount into a nibble and compares it with MaxDoorCount.
 */
using System;
using System.Collections.Generic;
using ZENRIREN.Core.Entities;

namespace ZENRIREN.Entities
{
    public interface IValbeBexController : IValbeBexSettableElement
    {
        Int32 Address { get; set; }
        Int32 Password { get; set; }
        Int32 MaxDoorCount { get; set; }
        Int32 InputCount { get; set; }
        Int32 OutputCount { get; set; }
        Int32 ReaderCount { get; set; }
        Int32 DoorCount { get; set; }
        Int32 DoorMagnetInputCount { get; set; }
        List<Int32> PossibleDoorCount { get; set; }
    }
}
