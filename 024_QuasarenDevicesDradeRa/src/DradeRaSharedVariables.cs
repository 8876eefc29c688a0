/*
 * Serializable class with no members; its constructor only calls the object constructor.
 */
using System;

namespace Quasaren.Devices.DradeRa
{
    [Serializable]
    public class DradeRaSharedVariables
    {
        public DradeRaSharedVariables()
            : base()
        {
        }
    }
}
