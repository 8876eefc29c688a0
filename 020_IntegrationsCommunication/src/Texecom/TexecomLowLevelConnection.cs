/*
 * Sends one request over a serial port and gathers the reply by polling. SendRequestAndGetReply
 * clears both buffers and writes the request. ReadReply then waits and reads repeatedly until the
 * reply matches a status word, two reads in a row bring nothing new, or the attempt limit runs
 * out. ResultIsCompleted and GetNoMoreBytesToReadCounter decide when to stop, while the port and
 * ReadBytes come from the base class.
 */
using System.Collections.Generic;
using Utilities;
using Utilities.ExtensionMethods;
using System.Threading;
using System.IO.Ports;

namespace IntegrationsCommunication.Texecom
{
    internal class TexecomLowLevelConnection : SerialPortBase.SerialPortConnectionBase
    {
        private const int readPacketAttemptTimeout = 10;  // in ms
        private const int maxAttempts = 50;
        /// <summary>
        /// With the initial 250 ms wait and up to 50 polls 10 ms apart, a reply that never starts
        /// gets about 750 ms of sleeping. After that an empty or partial array is returned.
        /// </summary>
        private const int waitForRead = 250;    // in ms

        /// <summary>
        /// Two stop bits, no parity and the per-attempt timeout are passed to the base port setup.
        /// </summary>
        internal TexecomLowLevelConnection(string errorLogFileName)
            :base(errorLogFileName, StopBits.Two, 5, readPacketAttemptTimeout, Parity.None)
        {
        }

        /// <summary>
        /// A reply counts as complete only when everything but its last three bytes reads as a
        /// status word. 5 bytes leave 2 ("OK"), 8 leave 5 ("ERROR") and 12 leave 9 ("NOT READY").
        /// With a nonzero expectedLength only the 8-byte form passes, so other data replies end
        /// through the idle counter or the attempt limit.
        /// </summary>
        private bool ResultIsCompleted(List<byte> result, int expectedLength)
        {
            bool success = false;

            if (expectedLength == 0)
            {
                if (result.Count == 5 || result.Count == 8 || result.Count == 12)
                {
                    // All commands have just 5 bytes. All Inputs/outputs have 8 bytes of length (CRC does not come with requests)
                    // the "Voltages" command is 12-byte long
                    success = true;
                }
            }
            else
            {
                if (result.Count == 8)
                {
                    success = true;
                }
            }

            if(success)
            {
                byte[] dataPart = result.GetRange(0, result.Count - 3).ToArray();
                string resultAsString = System.Text.ASCIIEncoding.ASCII.GetString(dataPart);
                if(resultAsString == "OK" || resultAsString == "ERROR" || resultAsString == "NOT READY")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Counts consecutive reads that added no bytes; any growth resets the count to 0.
        /// </summary>
        private int GetNoMoreBytesToReadCounter(int bytesBeforeRead, int bytesAfterRead, int currentCounter)
        {
            if (bytesBeforeRead == bytesAfterRead)
            {
                currentCounter++;
            }
            else
            {
                currentCounter = 0;
            }
            return currentCounter;
        }

        private byte[] ReadReply(int expectedLength)
        {
            List<byte> dataRead = new List<byte>();

            bool hasDataToRead = false;
            int counterOfNoMoreDataToRead = 0;


            Thread.Sleep(waitForRead);

            for (int i = 0; i < maxAttempts; i++)
            {
                // Latches: once bytes have been seen, later rounds read without checking
                // BytesToRead again.
                if (!hasDataToRead)
                {
                    hasDataToRead = IsOpen && serialport.BytesToRead > 0;
                }

                if (hasDataToRead)
                {
                    int bytesBeforeRead = dataRead.Count;
                    ReadBytes(ref dataRead);
                    counterOfNoMoreDataToRead = GetNoMoreBytesToReadCounter(bytesBeforeRead, dataRead.Count, counterOfNoMoreDataToRead);
                    // Two idle reads in a row after data began end the loop, for example 8 bytes,
                    // then 0 new, then 0 new.
                    if (counterOfNoMoreDataToRead == 2 || ResultIsCompleted(dataRead, expectedLength))
                    {
                        break;
                    }
                }
                Thread.Sleep(readPacketAttemptTimeout);
            }

            return dataRead.ToArray();
        }

        internal byte[] SendRequestAndGetReply(byte[] requestBytes, int expectedLength)
        {
            byte[] result = new byte[0];

            if (IsOpen)
            {
                try
                {
                    // Discarding first keeps leftovers from an earlier exchange from being read as
                    // this reply.
                    serialport.DiscardInBuffer();
                    serialport.DiscardOutBuffer();
                    serialport.Write(requestBytes, 0, requestBytes.Length);
                }
                catch (System.Exception ex)
                {
                    // A failed write is logged, not thrown, and the reply is still polled.
                    LogsTools.AddLogToFile(ex.ToString(), ErrorLogFileName);
                }
                result = ReadReply(expectedLength);
            }

            // Runs even when the port is closed, spacing requests by at least 10 ms. A closed port
            // returns the empty array.
            Thread.Sleep(readPacketAttemptTimeout);

            return result;
        }
    }
}
