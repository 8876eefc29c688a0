/*
 * Relays bytes in both directions between two already connected TCP clients on a background
 * thread. Action drains each stream into the other in turn through one shared 1024-byte buffer.
 * The loop stops when either client disconnects, when an I/O error or CloseStreams clears isAlive,
 * or after about a hundred idle rounds. endWorking is raised from the worker thread once the loop
 * ends.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace Calsavex.NIS.Common
{
    public class QuasarenProxyStream
    {
        private NetworkStream torlarenSideStream;
        private NetworkStream quasarenSideStream;
        private TcpClient quasarenClient;
        private TcpClient torlarenClient;
        /// <summary>
        /// Bytes moved during the current round; it is reset at the start of each round and used to
        /// detect idle rounds.
        /// </summary>
        private long transferdata;

        public delegate void EndWorkingHandler(Object sender, EventArgs e);
        public event EndWorkingHandler endWorking;

        protected virtual void OnEndWorking()
        {
            if (endWorking != null)
                endWorking(this, new EventArgs());
        }
        /// <summary>
        /// Volatile because other threads can clear it as well as the worker; once it is false, the
        /// loop exits at its next check.
        /// </summary>
        public volatile bool isAlive = true;
        public QuasarenProxyStream(NetworkStream torlarenSideStream, NetworkStream quasarenSideStream, TcpClient quasarenClient, TcpClient torlarenClient)
        {
            this.torlarenSideStream = torlarenSideStream;
            this.quasarenSideStream = quasarenSideStream;
            this.quasarenClient = quasarenClient;
            this.torlarenClient = torlarenClient;
        }

        public void StartExchangeData()
        {
            Thread thread = new Thread(new ThreadStart(Action));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// One buffer serves both directions, which works only because a single thread copies each
        /// direction in turn.
        /// </summary>
        byte[] bytes = new byte[1024];

        /// <summary>
        /// Основное тело потока. Обмен информации между потоками записи и чтения идет в течении всей рабочей сессии 
        /// каждые 10 миллисекунд.
        /// Ведется первичный контроль между отправкой и приемом данных. В случае отсутсвия данных или же разрыва связи
        /// закрывается сессия.
        /// </summary>
        private void Action()
        {
            int countLenghtTransfer = 0;
            while (isAlive && quasarenClient.Connected && torlarenClient.Connected)
            {
                transferdata = 0;
                ChangeDataBetweenStreem(torlarenSideStream, quasarenSideStream);
                System.Threading.Thread.Sleep(10);
                ChangeDataBetweenStreem(quasarenSideStream, torlarenSideStream);
                System.Threading.Thread.Sleep(10);


                // Each round sleeps at least 40 ms: 10 ms inside each drain and 10 ms after each
                // one. So 101 consecutive idle rounds mean roughly four seconds or more without
                // data before the streams are closed.
                if (transferdata == 0)
                    countLenghtTransfer++;
                else
                    countLenghtTransfer = 0;

                //soft stop connections
                if (countLenghtTransfer > 100 && transferdata == 0)
                    CloseStreams();
            }
            // Handlers run on the worker thread, after the loop has ended for any reason.
            OnEndWorking();

        }


        /// <summary>
        /// Each side is closed in its own try block, so a failure closing one side still lets the
        /// other side close.
        /// </summary>
        public void CloseStreams()
        {
            isAlive = false;
            try
            {
                torlarenSideStream.Close();
                torlarenClient.Close();
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("torlaren closeStreams", e);
            }
            try
            {
                quasarenSideStream.Close();
                quasarenClient.Close();
            }
            catch (Exception e)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("quasaren closeStreams", e);
            }
        }
        
        
        /// <summary>
        /// Передача данных из одного потока в другой
        /// </summary>
        private void ChangeDataBetweenStreem(NetworkStream reader, NetworkStream writer)
        {
            try
            {
                int numBytesRead;
                // DataAvailable is tested before Read, so Read is called only when bytes are
                // waiting; a read that returns 0 ends the drain.
                while (reader.DataAvailable && reader.CanRead && (numBytesRead = reader.Read(bytes,0,bytes.Length)) != 0)
                {
                    transferdata += numBytesRead;
                    //transfer data to writestream
                    if (isAlive)
                    {
                        try
                        {
                            // After a failed write isAlive is false, so further chunks read in
                            // this drain are counted but not written.
                            SendData(writer, numBytesRead);
                        }
                        catch (Exception e)
                        {
                            Utilities.LogsTools.AddErrorToFileWithInnerExceptions("changeDataBetweenStreem inside", e);
                            isAlive = false;
                        }
                    }
                }
                System.Threading.Thread.Sleep(10);

            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("changeDataBetweenStreem outside", ex);
                isAlive = false;
            }
        }

        private void SendData(NetworkStream ns, int i)
        {
            try
            {
                // Nothing is written when the target is null or not writable.
                if (ns != null && ns.CanWrite)
                {
                    ns.Write(bytes, 0, i);
                    ns.Flush();
                }
            }
            catch (Exception e)
            {
                isAlive = false;
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("send data", e);
            }
        }
    }
}
