/*
 * ASF object with a fixed size of 104 bytes. ToBinary returns only the base layout in a buffer of
 * that length: the object GUID at offset 0, the 8-byte size at offset 16, and zeros after that.
 */
using System;

namespace Quasaren.Net.RtspServer.MsRtsp
{
    public class ASF_FilePropObject : ASF_Object
    {
        Guid fileId;
        Int64 fileSize; // filesize
        Int64 creationDate;
        Int64 dataPacketsCount;
        Int64 playDuration;
        Int64 sendDuration;
        Int64 preroll;
        Int32 flags;
        Int32 minDataPacketSize;
        Int32 maxDAtaPacketSize;
        Int32 maxBitrate;

        public override long ObjectSize { get { return 104; } }
        public override byte[] ToBinary()
        {
            var data = base.ToBinary();

            return data;
        }
    }
}
