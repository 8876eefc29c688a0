/*
 * Event data that carries a single DIO element, fixed at construction and exposed read-only.
 */
using System;

namespace Quasaren.Common.Base.DIO
{
    public class DIOEventsArgs : EventArgs
    {
        protected DIO io;
        public DIO IO
        {
            get { return io; }
        }

        public DIOEventsArgs(DIO io)
        {
            this.io = io;
        }
    }
}
