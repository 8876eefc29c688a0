/*
 * Serializable CDGCentral subtype with no members of its own; its second constructor forwards all
 * three arguments to the base.
 */
using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Centrale de Gestion 6000
    /// </summary>
    [Serializable]
    public class CDG6000 : CDGCentral
    {
        public CDG6000()
        {
        }

        public CDG6000(string name, int comNb, int baudRate)
            : base(name, comNb, baudRate)
        {
        }
    }
}
