using System;

namespace Quasaren.Common.Static
{
    /// <summary>
    /// The id of this running server, different on every start.
    /// </summary>
    public static class ServerId
    {
        public static readonly Guid UnicId = Guid.NewGuid();
    }
}
