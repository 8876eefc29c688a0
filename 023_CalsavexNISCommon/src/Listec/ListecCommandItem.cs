/*
 * Describes one register command as a start register address, a register count, a command tag and
 * an access mode. It is marked serializable, and only Count can be changed publicly after
 * construction.
 */
using System;

namespace Calsavex.NIS.Common.Listec
{
    [Serializable]
    public class ListecCommandItem
    {
        public ushort StartRegisterAddress { get; private set; }
        public ushort Count { get; set; }

        public ListecCommandAccess Access { get; private set; }
        public ListecCommandTag Command { get; private set; }
        /// <summary>
        /// Count always starts at 1, and access is Read unless another value is given.
        /// </summary>
        public ListecCommandItem(ushort start, ListecCommandTag command, ListecCommandAccess access = ListecCommandAccess.Read) : this() 
        {
            StartRegisterAddress = start;
            Count = 1;
            Command = command;
            Access = access;
        }
        public ListecCommandItem() { }
    }
}
