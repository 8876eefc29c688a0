/*
 * Both overloads do nothing; GetCommand returns it for blank or unknown input.
 */
namespace Calsavex.NIS.Client.NConsole.Commands
{
    public class NConsoleShowMessageCommand : NConsoleCommandBase
    {
        public override void DoCommand()
        {
        }

        public override void DoCommand(long guid)
        {

        }
    }
}
