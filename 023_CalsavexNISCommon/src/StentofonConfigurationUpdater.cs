namespace Calsavex.NIS.Common
{
    using IntegrationsCommunication.Stentofon;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public class StentofonConfigurationUpdater : DeviceConfigurationUpdater
    {
        #region Construction

        StentofonConnection stentofonConnection;

        public StentofonConfigurationUpdater(List<AppObject> newElements, progressReportDel progressReporter, long id, StentofonConnection stfConnection)
            : base(newElements, progressReporter, id)
        {
            stentofonConnection = stfConnection;
        }

        #endregion

        #region Methods

        public override bool Update(ref bool isActive, ref string message)
        {
            // Waits only once, for five seconds. If the stations are still not all added, the
            // method returns false and adds nothing.
            if (!stentofonConnection.AllStationsAdded)
            {
                // We need wait here the 'AllStationsAdded'
                Thread.Sleep(5000);
            }

            // 'AllStationsAdded' must be true, when the 'Stentofon.Restart' was called.
            if (stentofonConnection.AllStationsAdded)
            {
                // After restart the 'Node Connection Status' will not be updated, so we need refresh it
                stentofonConnection.Refresh();

                // After this call , the 'StentofonConnection' will contains its data from messages
                var newStations = stentofonConnection.ObtainAllStations().Select(x => new StentofonStation(x, DeviceId));
                var nodeNumbers = newStations.Select(x => x.Node).Distinct();
                var nodeNames = stentofonConnection.NodesNames;
                // Node names are looked up by node number minus one, so node 1 reads
                // NodesNames[0]. A node number of 0, or one past the end of the list, throws.
                var newNodes = nodeNumbers.Select(x => new StentofonNode(DeviceId, x, nodeNames[x - 1]));

                // We don't need update 'LogicalTree'. This is handled in 'PostUpdate'.
                NewElements.AddRange(newNodes);
                // Nodes are added before their stations, so every station's node is already in the
                // list.
                NewElements.AddRange(newStations);

                return true;
            }

            return false;
        }

        #endregion
    }
}
