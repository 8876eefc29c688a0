/*
 * Runs one session with a panel over UDP. HandleCommunication registers with the shared listener
 * for PollingPort and starts it on a new thread. It then connects a client to the panel's address
 * and OutgoingPort and sends the open-session message. Finally it runs the read/write loop and the
 * control loop side by side until both end. Datagrams the listener matches to this panel reach the
 * stream's queue through GetReadedFrame.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;


namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public class DscNeoUdpCom : DscNeoBaseCom1, IDscUdpCom
    {
        /// <summary>
        /// This is null whenever stream is not a DSCUdpStream, which includes the time before
        /// InitUdp assigns it.
        /// </summary>
        private DSCUdpStream dscUdpStream { get { return  stream as DSCUdpStream; } }
        public void GetReadedFrame(byte[] data)
        {         
            dscUdpStream.GetReadedFrame(data);
        }

        UdpClient client;


        string IpAddress { get; set; }
        int PollingPort { get; set; }
        int OutgoingPort { get; set; }


        public DscNeoUdpCom(IDSCNEO central, string ipAddress, int pollingPort, int outgoingPort) : base(central)
        {
            this.IpAddress = ipAddress;
            this.PollingPort = pollingPort;
            this.OutgoingPort = outgoingPort;
        }

        private void AddCondition(int port)
        {
            DSCUdpPortManager listener = DSCPortUdpManagerInstance.Instance.getElement(port);
            listener.AddCondition(this);
            new Thread(() => { listener.Listing(); }).Start();
        }

        protected override bool IsSettingChange()
        {
            // True when the panel's stored address or ports differ from those this session was
            // built with, or when the panel no longer uses UDP.
            return IpAddress != dscNeo.Ip || PollingPort != dscNeo.PollingPort || OutgoingPort != dscNeo.OutgoingPort || dscNeo.CommunicationType != DscNeoCommunicationType.udp;
        }


        public override void HandleCommunication()
        {
            status.ResetAll();
            this.AddCondition(PollingPort);
            try
            {
                InitUdp();
                using (Task readTask = Task.Factory.StartNew(() => { ReadAndWriteUntilIsWorking(); }))
                using (Task controlTask = Task.Factory.StartNew(() => { ControlIfWorking(); }))
                {
                    Task.WaitAll(new Task[] { readTask, controlTask });
                }
            }
            finally
            {
                // This block runs even if InitUdp throws, for example on an address that
                // IPAddress.Parse rejects. The client may then be null, but the panel is still
                // marked as lost and this com leaves the listener's list.
                if (client != null)
                    client.Close();
                dscNeo.SetLostConnection();
                RemoveElement(this.PollingPort);
            }
        }

        private void RemoveElement(int pollingPort)
        {
            DSCPortUdpManagerInstance.Instance.getElement(pollingPort).remove(this);
        }

        private void InitUdp()
        {
            client = new UdpClient();
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(IpAddress), OutgoingPort);
            client.Connect(endPoint);
            stream = new DSCUdpStream(client);

            sendOpenSession();

        }
    }
}
