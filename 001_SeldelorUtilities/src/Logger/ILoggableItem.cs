/*
 * A loggable object supplies its text through the GetDescription property.
 */
using System;
using System.Runtime.CompilerServices;
namespace Seldelor.Utilities.Logger
{
    public interface ILoggableItem
    {
        String GetDescription { get; }
    }
}
