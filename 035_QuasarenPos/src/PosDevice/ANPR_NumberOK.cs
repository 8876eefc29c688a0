/*
 * Exchanges one request and one reply with a device over TCP port 7700 at the LanPort's IP
 * address. The constructor connects at once, and WritePacketHeaderFrame sends an 8-byte header
 * with no body. ReadIsGood then reads the reply's header and body into the shared data buffer and
 * decodes it into LastDataResponse, and Close releases the stream and the client, so calls follow
 * that order.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using System.Text;

namespace Quasaren.Pos.PosDevice
{
    internal class ANPR_NumberOK
    {
        /// <summary>
        /// Pack = 1 with sequential layout makes the two uints exactly 8 bytes, pType first and
        /// then len, in the machine's native byte order.
        /// </summary>
        [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
        private struct PacketHeader
        {
            public uint pType;
            public uint len;
        }

        private TcpClient client;
        public NetworkStream stream;

        [NonSerialized]
        private Byte[] data = new Byte[1024];

        private String lastDataResponse = String.Empty;
        public String LastDataResponse { get { return lastDataResponse; } }

        public ANPR_NumberOK(LanPort lan)
        {
            // The TcpClient(host, port) constructor connects immediately and throws
            // SocketException if the connection fails.
            this.client = new TcpClient(lan._IpAddress, 7700);
            this.stream = client.GetStream();
        }

        public Byte[] WritePacketHeaderFrame()
        {
            Byte[] data = GetPacketHeaderFrame();
            stream.Write(data, 0, data.Length);
            return data;
        }

        public Boolean ReadIsGood()
        {
            // The response starts with the same 8-byte header, whose len counts the bytes after
            // it, so reads go on until the header and all those bytes have arrived.
            this.data = new Byte[9999999];
            Int32 bytes = ReadFully(0, 8);
            if (bytes == 8)
                bytes += ReadFully(8, BitConverter.ToInt32(data, 4));

            // Any received bytes count as success, even fewer than the 8-byte header. Zero means
            // the peer closed the connection before sending anything.
            if (bytes > 0)
            {
                lastDataResponse = ExtractString(bytes);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Reads into data from offset until count bytes are stored or the reader closes the
        /// connection; returns the number stored.
        /// </summary>
        private Int32 ReadFully(Int32 offset, Int32 count)
        {
            Int32 stored = 0;
            Int32 bytes;
            // Read returns 0 once the peer closes, which ends the loop early. If a count of 8
            // arrives as 5 bytes and then 3, stored goes to 5 and then 8.
            while (stored < count && (bytes = stream.Read(data, offset + stored, count - stored)) > 0)
                stored += bytes;
            return stored;
        }

        private String ExtractString(Int32 bytes)
        {
            String responseData = System.Text.Encoding.UTF8.GetString(this.data, 0, bytes);
            // With BinaryDataCount=1 the text is cut at the first pair of NULs found from index 10
            // on. Otherwise every NUL character is removed, including any among the 8 header
            // bytes, which are decoded along with the rest.
            if (!responseData.Contains("BinaryDataCount=1"))
                return responseData.Replace("\0", "");
            else
            {
                Int32 binaryDataCountFromResponse = responseData.IndexOf("\0\0", 10);
                return responseData.Remove(binaryDataCountFromResponse);
            }
        }

        /// <summary>
        /// A len of 0 announces a header with no body after it.
        /// </summary>
        private Byte[] GetPacketHeaderFrame()
        {
            PacketHeader packetHeader =
                new PacketHeader()
                {
                    len = 0,
                    pType = 25
                };


            Byte[] packetHeaderBytes = getBytes(packetHeader);

            return packetHeaderBytes;
        }

        /// <summary>
        /// Marshals the struct into an unmanaged block of Marshal.SizeOf bytes, copies that block
        /// back into a managed array and frees it, which gives 8 bytes for PacketHeader.
        /// </summary>
        static Byte[] getBytes(Object obj)
        {
            Int32 size = Marshal.SizeOf(obj);
            byte[] bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(obj, ptr, true);
            Marshal.Copy(ptr, bytes, 0, size);
            Marshal.FreeHGlobal(ptr);
            return bytes;
        }

        internal void Close()
        {
            this.stream.Close();
            this.client.Close();
        }
    }
}
