/*
 * Contract for a list of PosListView rows. Header lines and ordinary lines are added through
 * separate methods, and the buffer has a timestamp and its own update call.
 */
using System;
using System.Collections.Generic;

namespace Quasaren.Common.Interfaces.Devices
{
    public interface IPos
    {
        List<PosListView> PosBuffer { get; }

        void AddHeaderLine(PosListView newLine);

        void AddPosLine(PosListView newLine);

        DateTime TimestampPosBuffer { get; }

        void UpdatePosBuffer();

    }
}
