/*
 * Builds ValbeBex access events from operator commands on doors and from response frame events,
 * and reports results through the AccessResolved event.
 */
using System;
using DorsaTor.Essential;
using ZENRIREN.Core.Communication;
using ZENRIREN.Entities;

namespace Calsavex.NIS.Common.Devices
{
    public interface IValbeBexEventBuilder
    {
        /// <summary>
        /// The @ prefix lets the keyword operator serve as a parameter name.
        /// </summary>
        bool Add(DorsaTor.Essential.User @operator, IValbeBexSettableDoor door, Order command);
        bool Add(IValbeBexResponseFrameEvent frame);
        event EventHandler<global::AccessEventArgs> AccessResolved;
    }
}
