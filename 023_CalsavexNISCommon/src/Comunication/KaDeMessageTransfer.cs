/*
 * Runs a LAN search for KaDe controllers as a command: execute sets the status to working,
 * searches by broadcast, matches the results with ValbeBexElementComparer and publishes both lists
 * as the command result.
 */
using Calsavex.NIS.Common.Essential.Integrations.KaDe.LocalSearch;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Comunication
{
    class KaDeCommandMessage
    {

    }
    public class KaDeGetControllerSearchLANCommand : CommandBase
    {
        /// <summary>
        /// The base constructor runs first, so StatusMessage must already exist there; this
        /// constructor only sets its command type.
        /// </summary>
        public KaDeGetControllerSearchLANCommand(KaDeSearchControllerPacket packet) : base(packet) {
            StatusMessage.commandType = CommandType.KaDeGetControllerLAN;
        }

        
        public override void execute()
        {
            lock (SyncStatus)
            {
                // The whole status object is replaced under SyncStatus and restarts at progress 0.
                StatusMessage = new MessageTransfer()
                {
                    commandResult = CommandResult.isWorking,
                    commandType = CommandType.KaDeGetControllerLAN,
                    progress = 0
                };
            }
            // The search goes to the limited broadcast address on port 5050, with 1000 passed as
            // given.
            KaDeControllerSearchEngine ControllerSearch = new KaDeControllerSearchEngine("255.255.255.255", 5050, 1000);
            var List = ControllerSearch.Search();
            var comparer = new ValbeBexElementComparer(List);
            comparer.Compare();
            KaDeSearchControllerPacket data = new KaDeSearchControllerPacket()
            {
                isSearching = false,
                LcontsDetails = List,
                LdetectedControllers = comparer.DetectedControllers
            };

            // The finished status, with progress 100 and the result, is set only when the engine
            // reports isStop; otherwise the working status set at the start stays in place.
            if (ControllerSearch.isStop)
            {
                lock (SyncStatus)
                {
                    StatusMessage = new MessageTransfer()
                    {
                        commandResult = CommandResult.isFinish,
                        commandType = CommandType.KaDeGetControllerLAN,
                        result = data,
                        progress = 100
                    };
                }

            }
        }
    }
}
