using System;

namespace Quasaren.Common.Base.Motion
{
    /// <summary>
    /// Raised when a camera detects communication (speech) in its audio.
    /// </summary>
    public class ComunicateEventArgs : EventArgs
    {
    }
}
