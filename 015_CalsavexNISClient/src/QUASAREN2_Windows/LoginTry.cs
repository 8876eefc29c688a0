/*
 * Runs one login attempt behind a modal connecting window, closes it when the attempt finishes,
 * and returns the result the window holds.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Translation;
using Utilities.Communication;

namespace Calsavex.NIS.Client.QUASAREN2_Windows
{
    class LoginTry
    {
        internal static LoginResult Do(string login, string passMD5)
        {
            ConnectingWindow connectingWindow = new ConnectingWindow(login, passMD5);
            // Hooked up before TryConnect so that a finished attempt is not missed while
            // ShowDialog blocks.
            connectingWindow.AttemptFinished += ConnectingWindow_AttemptFinished;
            connectingWindow.TryConnect();
            connectingWindow.ShowDialog();
            return connectingWindow.LoginResult;
        }

        private static void ConnectingWindow_AttemptFinished(object sender, bool e)
        {
            ((ConnectingWindow)sender).DoClose();
        }
    }
}
