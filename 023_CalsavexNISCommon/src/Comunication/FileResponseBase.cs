/*
 * Base for file responses, with a Succeeded flag that only subclasses can set.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public abstract class FileResponseBase
    {
        public bool Succeeded { get; protected set; }

        protected FileResponseBase()
        {
        }
    }
}
