/*
 * Creates a VideoReplayWindow for a given Log through the IReplayWindowFactory interface.
 */
using Calsavex.NIS.Common;
using System.Windows;

namespace Calsavex.NIS.Client
{
    class ReplayWindowFactory : IReplayWindowFactory
    {
        public Window Create(Log log)
        {
            return new VideoReplayWindow(log);
        }
    }
}
