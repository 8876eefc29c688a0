using System;

namespace Calteto.CaltetoDB
{
    /// <summary>
    /// Plain data holder filled from one group node of a CaltetoDBGroupList reply.
    /// </summary>
    [Serializable]
    public class CaltetoDBGroup
    {                       
        public string ExtGroupID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
