/*
 * Carries the direction of one spin step, set in the constructor and read-only to other code.
 */
using System;

namespace Calsavex.NIS.Client.Controls
{

    public class SpinEventArgs : EventArgs
    {

        public SpinEventArgs(SpinDirection direction)
        {
            Direction = direction;
        }

        public SpinDirection Direction { get; private set; }

    }

}
