/*
 * Copies a virtual zone's Id and Name at construction and adds a checked flag; the zone object
 * itself is not kept, so later changes to it are not seen here.
 */
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.ActionTriggers
{
    internal class VirtualZoneAdapter
    {
        #region Constructors

        public VirtualZoneAdapter(VirtualZone virtZone)
        {
            Id = virtZone.Id;
            Name = virtZone.Name;
        }
        #endregion
        #region Public Properties

        public long Id
        {
            get;
            private set;
        }
        public string Name
        {
            get;
            private set;
        }
        public bool IsChecked
        {
            get;
            set;
        }

        #endregion
    }
}
