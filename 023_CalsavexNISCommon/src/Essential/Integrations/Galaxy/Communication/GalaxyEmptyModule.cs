/*
 * A do-nothing GalaxyModuleBase. Its connection methods return at once, checkConnection reports 0,
 * and both SendAndReadByMainChannel overloads return null, so callers must treat a null reply as
 * no answer from the panel.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.Galaxy.Communication
{
    public class GalaxyEmptyModule : GalaxyModuleBase
    {
        /// <summary>
        /// Returns 0, the same value the other modules return when login fails.
        /// </summary>
        public override short checkConnection(string Password)
        {
            return 0;
        }

        public override void CloseConnection()
        {
        }

        public override void PermanentlyDisconnect()
        {
        }

        public override byte[] SendAndReadByMainChannel(byte[] request, int sequenceDelay = 0)
        {
            return null;
        }

        public override Tuple<byte[], byte[]> SendAndReadByMainChannel(byte[] request1, byte[] request2, int sequenceDelay)
        {
            return null;
        }

        public override void SetConnection()
        {
        }
    }
}
