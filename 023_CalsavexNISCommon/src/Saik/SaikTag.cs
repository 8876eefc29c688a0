using System;
using IntegrationsCommunication.REST.Saik.JsonDto;

namespace Calsavex.NIS.Common.Saik
{
    /// <summary>
    /// Saik tag
    /// </summary>
    [Serializable]
    public class SaikTag: SaikDeviceChild    
    {        
        /// <summary>
        /// Prazni konstruktor
        /// </summary>
        public SaikTag()
            : base()
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        public SaikTag(string name, long parent, SaikJsonKeyItem it)
         : base (name, parent, it)
        {
        }
    }
}
