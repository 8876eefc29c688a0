/*
 * Empty serializable base class from which KaDeReaderD derives.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeReaderBase
    {
        public KaDeReaderBase()
        {
        }
    }
}
