/*
 * Console command contract; RunCommand calls the overload taking its console's id.
 */
namespace Calsavex.NIS.Client.NConsole.Commands
{
    public abstract class NConsoleCommandBase
    {
        public abstract void DoCommand();

        public abstract void DoCommand(long id);
    }
}
