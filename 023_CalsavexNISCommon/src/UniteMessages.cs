using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Serializable with explicit values 0 to 2. NormalMessage is the default.
    /// </summary>
    [Serializable]
    public enum UniteMessages
    {
        NormalMessage = 0, MessageWithConfirmation = 1, InteractiveMessage = 2
    }

}
