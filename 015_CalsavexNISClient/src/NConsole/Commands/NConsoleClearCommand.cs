/*
 * Empties the output of the console registered under the given id, creating it if missing.
 */
namespace Calsavex.NIS.Client.NConsole.Commands
{
    public class NConsoleClearCommand : NConsoleCommandBase
    {
        public override void DoCommand()
        {
            
        }

        public override void DoCommand(long id)
        {
            var nConsole = NConsole.GetNConsole(id);
            nConsole.Content.Clear();
        }
    }
}
