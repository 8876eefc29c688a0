/*
 * Lists preset time ranges plus Advanced, numbered 0 to 4 and marked serializable.
 */
using System;

namespace DorsaTor.Essential
{
    [Serializable]
    public enum SimpleRadioButtons
    {
        LastDay, LastWeek, LastMonth, LastYear, Advanced
    }
}
