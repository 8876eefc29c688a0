using System;
using IntegrationsCommunication.REST.Saik.JsonDto;

namespace Calsavex.NIS.Common.Saik
{
    /// <summary>
    /// Saik cev od saik depozitnog boksa
    /// </summary>
    [Serializable]
    public class SaikTube : SaikDeviceChild 
    {        
        /// <summary>
        /// Prazni konstruktor
        /// </summary>
        public SaikTube()
            : base()
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        public SaikTube(string name, long parent, SaikJsonKeyItem it)
         : base(name, parent, it)
        {
        }
    }
}
