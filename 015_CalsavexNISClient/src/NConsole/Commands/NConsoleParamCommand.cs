/*
 * Base for commands with arguments; GetCommand stores the split input, command word first, in
 * Params.
 */
namespace Calsavex.NIS.Client.NConsole.Commands
{
    public class NConsoleParamCommand : NConsoleCommandBase
    {
        public string[] Params;

        public override void DoCommand()
        { 
        }

        public override void DoCommand(long id)
        {
        } 
    }
}
