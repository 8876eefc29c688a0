/*
 * Base for file requests: it stores the requested path, and each subclass builds its matching
 * response through CreateResponse.
 */
using System;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public abstract class FileRequestBase
    {
        public abstract FileResponseBase CreateResponse();

        protected FileRequestBase(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; protected set; }
    }
}
