/*
 * Writes the list of commands as a single entry at the top of the console's output.
 */
using System;
using Logs.Enum;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.NConsole.Commands
{
    public class NConsoleHelpCommand : NConsoleCommandBase
    {
        public override void DoCommand()
        {
            
        }

        public override void DoCommand(long guid)
        {
            var nConsole = NConsole.GetNConsole(guid);
            String helpMessage = "POSSIBLE COMMANDS" + Environment.NewLine +
                "HELP - PRINT HELP" + Environment.NewLine +
                "CLEAR - CLEAR CONSOLE"+ Environment.NewLine +
                "ADD-CARDS [START NUMBER] [STOP NUMBER] [PERSON ID] : WHERE [PERSON ID] = 0 MEANS UNSIGNED";
            // Inserted directly rather than through WriteLineDispatcherThread, so no LOG_LIMIT
            // trim applies.
            nConsole.Content.Insert(0, new LogAdapterAppObject(new DeviceLog(LogType.STATUS_DEVICE, null, String.Empty, helpMessage, DateTime.Now, true)));
        }
    }
}
