using System;

namespace Quasaren.Common.Base.LogSystem
{
    /// <summary>
    /// The log records a remote server sends back for a log request.
    /// </summary>
    [Serializable]
    public class RecordsPackage
    {
    }
}
