/*
 * Talks to the panel over a serial port. HandleCommunication resets the status, opens the port
 * with only the stored port number and baud rate, and starts the handshake from the PC side by
 * sending an open session. It then runs the read loop and the control loop on two tasks until both
 * finish, closes the port and reports a lost connection to dscNeo. IsSettingChange returns true
 * when dscNeo's serial settings or its communication type no longer match the values given to the
 * constructor.
 */
using Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol;
using System.Threading.Tasks;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Communication
{
    public class DscNeoRsCom : DscNeoBaseCom1
    {
        private int RsCom { get; set; }
        private int BaudRate { get; set; }

        private System.IO.Ports.Parity ParityRs { get; set; }
        private System.IO.Ports.StopBits StopBitsRS { get; set; }
        public DscNeoRsCom(IDSCNEO central, int rsCom, int baudRate,
            System.IO.Ports.Parity parityRs, 
            System.IO.Ports.StopBits stopBitsRS) : base(central)
        {
            this.RsCom = rsCom;
            this.BaudRate = baudRate;
            this.ParityRs = parityRs;
            this.StopBitsRS = stopBitsRS;
        }

        protected override bool IsSettingChange()
        {
            return RsCom != this.dscNeo.RsPort || this.BaudRate != this.dscNeo.BaudRate || this.ParityRs != this.dscNeo.ParityRs
                || this.StopBitsRS != this.dscNeo.StopBitsRS || this.dscNeo.CommunicationType != DscNeoCommunicationType.rs;
        }

        internal bool InitRs()
        {
            DSCRsStream rsStream = new DSCRsStream();
            this.stream = rsStream;
            return rsStream.setSetting(this.RsCom, this.BaudRate);
        }

        public override void HandleCommunication()
        {

            this.status.ResetAll();
            if (InitRs())
            {
                this.sendOpenSession();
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
                        // An exception from either loop is written to the log file, not thrown,
                        // and the port is closed afterwards.
                        Task.WaitAll(task, isWorkingTask);
                    }
                    catch (System.Exception ex)
                    {
                        Utilities.LogsTools.AddLogToFile(ex.ToString());
                    }
                }
                this.stream.CloseInterface();
            }
                // Reported whether or not the port could be opened.
                dscNeo.SetLostConnection();
        }
    }
}
