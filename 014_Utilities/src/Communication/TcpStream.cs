/*
 * Frames messages on a TCP stream as a 4-byte prefix, a 4-byte payload length, the payload and a
 * 4-byte suffix, optionally passing the payload through the IEncryptDecrypt layer. Reads check the
 * prefix and suffix and hand the payload to MessagesConverter. A frame that fails either check, or
 * a short read, yields no message, while IOExceptions, such as a read timeout, reach the caller.
 */
using Utilities.StaticClasses;
using Utilities.Tools.Logs;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using static Utilities.Communication.TimeSpans;

namespace Utilities.Communication
{
    public class TcpStream
    {
        static readonly byte[] prefix = new byte[] { 255, 254, 253, 252 };
        static readonly byte[] suffix = new byte[] { 252, 253, 254, 255 };

        Func<byte[], byte[]> encrypt;
        Func<byte[], byte[]> decrypt;

        TcpClient tcp;
        NetworkStream stream;

        public IPAddress IpAddress { get; private set; }

        public TcpStream(TcpClient tcpClient)
        {
            this.tcp = tcpClient;
            this.stream = this.tcp.GetStream();
            // Reads block at most TimeSpans.Default = 10000 ms before NetworkStream throws an
            // IOException.
            stream.ReadTimeout = Default;
            this.IpAddress = ((IPEndPoint)tcp.Client.RemoteEndPoint).Address;
        }

        public void SetEncryptor(IEncryptDecrypt encryptor)
        {
            encrypt = encryptor.Encrypt;
            decrypt = encryptor.Decrypt;
        }

        internal void Write(byte[] bytesToSend, bool isEncrypted)
        {
            var message = isEncrypted ? encrypt(bytesToSend) : bytesToSend;
            // The length counts the payload after encryption and uses BitConverter's machine byte
            // order; a 100-byte payload makes a 112-byte frame.
            byte[] messageLength = BitConverter.GetBytes(message.Length);

            byte[] dataToSend = BitAndBytes.concanateArray(prefix, messageLength, message, suffix);
            stream.Write(dataToSend, 0, dataToSend.Length);
            stream.Flush();
        }
        public Message ReadMessage(bool isEncrypted)
        {
            Message msg = null;
            try
            {
                byte[] bytesToRead;
                if (TryRead(out bytesToRead, isEncrypted))
                {
                    msg = MessagesConverter.ToMessage(bytesToRead);
                }
                return msg;
            }
            catch (System.IO.IOException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // Failures other than IOException, such as decryption or deserialization errors,
                // are logged and give a null message.
                LogsTools.AddErrorToFileWithInnerExceptions("TcpStream.ReadMessage ", ex);
            }
            return msg;
        }

        bool TryRead(out byte[] databuffer, bool isEncrypted)
        {
            databuffer = null;
            bool result = false;
            // A bad prefix or a non-positive length yields 0, and no payload is read.
            int totalBytesToRead = TryReadHeader();
            if (totalBytesToRead > 0)
            {
                var data = ReadBytes(totalBytesToRead);
                // When the suffix check then fails, databuffer is still set, but the false result
                // keeps it from being decoded.
                databuffer = isEncrypted ? decrypt(data) : data;
                byte[] read_suffix = ReadBytes(4);
                if (IsSuffixOk(read_suffix))
                {
                    result = true;
                }
                else
                {
                    LogsTools.AddLogToFile($"TryRead suffix error [{BitAndBytes.GetDecimalString(read_suffix, " ")}]");
                }
            }
            return result;
        }

        int TryReadHeader()
        {
            int frameLength = 0;
            byte[] read_prefix_messageLength = ReadBytes(8);
            if (IsPrefixOk(read_prefix_messageLength))
            {
                // The length sits right after the prefix, at offset 4 of the 8-byte header.
                frameLength = BitConverter.ToInt32(read_prefix_messageLength, 4);
            }
            return frameLength;
        }

        byte[] ReadBytes(int totalBytesToRead)
        {
            // The buffer starts at the smaller of the request and the socket receive buffer size,
            // at least one byte, and doubles up to the request as it fills: a 200000-byte request
            // with a 65536-byte receive buffer grows 65536, 131072, then 200000.
            byte[] buff = new byte[Math.Min(totalBytesToRead, Math.Max(1, tcp.ReceiveBufferSize))];
            int bytesLeftToRead = totalBytesToRead;
            int bytesTotalRead = 0;
            while (bytesLeftToRead > 0)
            {
                if (bytesTotalRead == buff.Length)
                    Array.Resize(ref buff, (int)Math.Min((long)totalBytesToRead, 2L * buff.Length));
                int newRead = stream.Read(buff, bytesTotalRead, Math.Min(bytesLeftToRead, buff.Length - bytesTotalRead));
                // Zero means the peer closed the stream, so the bytes read so far are discarded
                // and null is returned.
                if (newRead == 0)
                    break;
                bytesLeftToRead -= newRead;
                bytesTotalRead += newRead;
            }

            if (bytesLeftToRead == 0)
                return buff;
            else if (bytesLeftToRead != totalBytesToRead)
                LogsTools.AddLogToFile(string.Format("ReadBytes({0}) not completed. {1} bytes not read", totalBytesToRead, bytesLeftToRead));
            else
                LogsTools.AddLogToFile(string.Format("ReadBytes({0}) not started. None bytes has been read", totalBytesToRead));
            return null;
        }

        bool IsPrefixOk(byte[] array)
        {
            return ArrayMatched(array, prefix);
        }

        bool IsSuffixOk(byte[] array)
        {
            return ArrayMatched(array, suffix);
        }

        bool ArrayMatched(byte[] array, byte[] sequenceToMatch)
        {
            // Only the first four bytes are compared, and null never matches.
            return array != null && sequenceToMatch.SequenceEqual(array.Take(4));
        }

        internal void Close()
        {
            tcp.Close();
        }
    }
}
