/*
 * Serializable KaDe reader type that adds nothing to KaDeReaderBase.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeReaderD : KaDeReaderBase
    {
        public KaDeReaderD()
        {
            
        }

        
    }
}
