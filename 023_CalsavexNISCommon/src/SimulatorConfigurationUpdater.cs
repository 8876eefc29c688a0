using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Configuration updater for a simulator server. When the server is connected and
    /// UpdateChildrenSim returns a list, it appends those children to NewElements and reports
    /// success. Otherwise it falls back to the base update.
    /// </summary>
    class SimulatorConfigurationUpdater : DeviceConfigurationUpdater
    {
        private SimulatorServer simulatorServer;

        public SimulatorConfigurationUpdater(List<AppObject> newElements, progressReportDel progressReporter, long id, SimulatorServer simServer) :
            base(newElements, progressReporter, id)
        {
            this.simulatorServer = simServer;
        }

        public override bool Update(ref bool isActive, ref string message)
        {
            List<AppObject> listFromTorlaren = new List<AppObject>();

            // When disconnected, the simulator list is never requested.
            if (simulatorServer.IsConnected)
            {   
                listFromTorlaren = simulatorServer.UpdateChildrenSim();
                // A null result from UpdateChildrenSim falls through to the base update; an empty
                // list still counts as success.
                if (listFromTorlaren != null)
                {
                    NewElements.AddRange(listFromTorlaren);
                    return true;
                }
            }
            return base.Update(ref isActive, ref message);
        }
    }
}
