/*
 * Talks to the panel over TCP. HandleCommunication registers this instance with the shared
 * listener for its port, starts listener.Listing on a new thread, and waits until the listener
 * calls InitByNetworkStrem with a stream and the panel's first frame. It then runs the read and
 * control loops, closes the stream, reports the lost connection and unregisters from the listener.
 * The wait gives up when the panel goes inactive or dscNeo's port or communication type changes.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using System.Threading.Tasks;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public class DscNeoTcpCom : DscNeoBaseCom1, IDscTcpCom
    {
        private int TcpPort { get; set; }
        public DscNeoTcpCom(IDSCNEO central, int tcpPort) : base(central)
        {
            this.TcpPort = tcpPort;
        }

        private void AddCondition(int tcpPort)
        {
            // Reset before registering, so a set left from an earlier connection cannot end the
            // next wait at once.
            this.mTcpBlocker.Reset();
            DSCTcpPortManager listener = DSCPortTcpManagerInstance.Instance.getElement(tcpPort);
            listener.AddCondition(this);
            

            // Each call starts another thread running Listing on the shared listener for this
            // port.
            new System.Threading.Thread(new System.Threading.ThreadStart(() =>
            {
                listener.Listing();
            })).Start();
        }

        public override void HandleCommunication()
        {
            status.ResetAll();
            AddCondition(this.TcpPort);
            if (this.WaitUntilInitialized())
            {
                using (Task task = Task.Factory.StartNew(() =>
                {
                    this.ReadAndWriteUntilIsWorking();
                }))
                using (Task isWorkingTask = Task.Factory.StartNew(() =>
                {
                    this.ControlIfWorking();
                }))
                {
                    try
                    {
                        Task.WaitAll(task, isWorkingTask);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.LogsTools.AddLogToFile(ex.ToString());
                    }
                }
                this.stream.CloseInterface();
            }
            // Runs even when no connection arrived, so the listener drops this instance either
            // way.
            dscNeo.SetLostConnection();
            RemoveElement(this.TcpPort);
        }

        private void RemoveElement(int tcpPort)
        {
            DSCPortTcpManagerInstance.Instance.getElement(tcpPort).remove(this);
        }

        protected override bool IsSettingChange()
        {
            return this.TcpPort != this.dscNeo.TcpPort || this.dscNeo.CommunicationType != DscNeoCommunicationType.tcp;
        }

        /// <summary>
        /// Runs on the listener's thread. The first frame goes through HandleResponse, which for a
        /// panel open session writes the ACK before mTcpBlocker releases HandleCommunication to
        /// start the loops.
        /// </summary>
        public void InitByNetworkStrem(DSCNetworkStream networkStream, FrameDSCPanel openSessionObejct)
        {
            this.stream = networkStream;
            this.HandleResponse(openSessionObejct);
            this.mTcpBlocker.Set();
        }
    }
}
