/*
 * Builds one updater each for partitions, zones, the event log, outputs and the system, and starts
 * or stops them together. Each updater gets a seconds value in the same position as
 * TexecomLogsUpdater's seconds argument. The log updater also receives the panel's log count,
 * which it uses to wrap its pointer.
 */
using System.Collections.Generic;
using IntegrationsCommunication.Texecom;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс обновления состояний Texecom, разделов, зон, выходов и журнала событий
    /// </summary>
    public class TexecomStatesUpdater
    {
        private List<TexecomUpdaterTemplate> updaters;
        public TexecomStatesUpdater(Texecom texecom, TexecomCommands texecomCommands, TexecomControlPanel controlPanel)
        {
            updaters = new List<TexecomUpdaterTemplate>();
            updaters.Add(new TexecomPartitionsUpdater(texecom, texecomCommands, 2));
            updaters.Add(new TexecomZonesUpdater(texecom, texecomCommands, 60));
            updaters.Add(new TexecomLogsUpdater(texecom, texecomCommands, 2, controlPanel.LogsNumber));
            updaters.Add(new TexecomOutputsUpdater(texecom, texecomCommands, 2));
            updaters.Add(new TexecomSystemUpdater(texecom, texecomCommands, 90));
        }
        internal void Restart()
        {
            // Restart and Stop go through the updaters in the order they were added.
            foreach (TexecomUpdaterTemplate updater in updaters)
            {
                updater.Restart();
            }
        }
        internal void Stop()
        {
            foreach (TexecomUpdaterTemplate updater in updaters)
            {
                updater.Stop();
            }
        }
    }
}
