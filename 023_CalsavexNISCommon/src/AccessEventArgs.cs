/*
 * Event arguments that carry one AccessEvent, set at construction and exposed read-only.
 */
using System;
using Calsavex.NIS.Common.AccessEvents;

public class AccessEventArgs : EventArgs
{
    private readonly AccessEvent _accessEvent;
    public AccessEventArgs(AccessEvent accessEvent)
    {
        _accessEvent = accessEvent;
    }
    public AccessEvent AccessEvent => _accessEvent;
}
