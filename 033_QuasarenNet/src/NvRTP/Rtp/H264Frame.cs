/*
 * Converts H.264 between RTP payloads and an Annex B byte stream. CreatePackets splits a
 * start-code-delimited buffer into single-NAL packets, or into FU-A fragments (type 28) when a
 * unit is too large. Every packet, whether it was built locally or received, goes through
 * AddPacket. AddPacket reads the payload type, records header sizes and first/last flags, and
 * queues the packet. It sets FrameComplete once the marker bit arrives on a packet that ends a
 * unit. GetAssembledFrame then drains the queue, prepends the base class's custom header when no
 * SPS/PPS has been seen, and rejoins the payloads with start codes.
 */
using System;
using System.Linq;
using System.Drawing;
using Quasaren.Net.NvRTP.Common;

namespace Quasaren.Net.NvRTP.Rtp
{
    public class H264Frame : RtpFrame
    {
        /// <summary>
        /// This is the three-byte start code that GetAssembledFrame writes before each packet whose
        /// IsNALreq is set.
        /// </summary>
        private static readonly byte[] NAL_INDICATOR = new byte[] { 0x00, 0x00, 0x01 };
        public static byte[] NAL_IDR_SLICE = new byte[] { 0x00, 0x00, 0x01, 0x65 };
        public static byte[] NAL_P_SLICE = new byte[] { 0x00, 0x00, 0x01, 0x61 };
        public static byte[] NAL_SPS = new byte[] { 0x00, 0x00, 0x01, 0x67 };
        public static byte[] NAL_SPS1 = new byte[] { 0x00, 0x00, 0x01, 0x27 };
        public static byte[] NAL_PPS = new byte[] { 0x00, 0x00, 0x01, 0x68 };
        public static byte[] NAL_PPS1 = new byte[] { 0x00, 0x00, 0x01, 0x28 };
        public const byte TYPE_SPS = 7;

        /// <summary>
        /// This is the NAL unit type taken from the FU header of a first fragment, and it drives
        /// IsIDR.
        /// </summary>
        byte nal_unit_type = 0;
        /// <summary>
        /// This flag is cleared for good once a single-NAL SPS or PPS packet passes through
        /// AddPacket, and after that GetAssembledFrame no longer prepends the custom header.
        /// </summary>
        bool bCustomHdrNeeded = true;

        public H264Frame()
        {

        }

        public bool IsIDR
        {
            get { return nal_unit_type == 5; }
        }

        public bool CustomHeaderNeeded { get { return bCustomHdrNeeded; } }

        //NAL##  1 Singel NAL | 2 -48 Agg Packet | 28, 49: Frag Unit
        public override void AddPacket(RtpPacket p)
        {
            // The low five bits of the first payload byte give the type: 24–27 are aggregation
            // packets, 28/29 are fragmentation units, and anything else is a single NAL unit.
            byte NAL = (byte)(p.DataPointer[0] & 0x1f);
            bool FUNeedsDON = false;
            uint dataHeaderSize = 0;
            bool saveThisPacket = false;
            bool bLastPacket = false;

            int dataLength = p.DataPointer.Length;
            bool firstPacket = false;
            bool lastFragPkt = false;
            bool nri = false;

            switch (NAL)
            {
                case 24:
                    dataHeaderSize = 1;
                    break;
                case 25:
                case 26:
                case 27:
                    dataHeaderSize = 3;
                    break;
                case 28:
                case 29:
                    // In the FU header byte, 0x80 marks the first fragment of a NAL unit and 0x40
                    // marks the last.
                    firstPacket = ((p.DataPointer[1] & 0x80) > 0);
                    lastFragPkt = ((p.DataPointer[1] & 0x40) > 0);

                    if (firstPacket)
                    {
                        // A first fragment skips only the indicator byte, while a continuation
                        // fragment skips both the indicator and the FU header (2 bytes).
                        dataHeaderSize = 1;

                        if (dataLength < dataHeaderSize)
                            return;

                        nal_unit_type = (byte)(p.DataPointer[1] & 0x1f);

                        saveThisPacket = true;
                    }
                    else
                    {
                        dataHeaderSize = 2;

                        if (dataLength < dataHeaderSize)
                            return;

                        saveThisPacket = false;
                    }

                    // The frame can only complete on the last fragment of a NAL unit.
                    bLastPacket = lastFragPkt;

                    break;
                default:
                    if (NAL == 7 || NAL == 8) //SPS or PPS
                        bCustomHdrNeeded = false;

                    // A single NAL unit is complete in one packet, so its marker bit alone can end
                    // the frame.
                    saveThisPacket = bLastPacket = true;
                    nri = true;
                    break;
            }

            H264Packet h264Packet = new H264Packet(p, dataHeaderSize);
            h264Packet.IsFirstPacket = firstPacket;
            // IsLastPacket takes the FU end flag, not bLastPacket, so it stays false for
            // single-NAL and aggregation packets.
            h264Packet.IsLastPacket = lastFragPkt;
            h264Packet.NalType = NAL;

            AddPacketToQueue(h264Packet);

            // The marker bit ends the frame only on a packet that closes a unit: the last
            // fragment, a single NAL, or an aggregation packet.
            if (p.Marker && (bLastPacket || (NAL >= 24 && NAL <= 27)))
            {
                FrameComplete = true;
            }
        }

        public override byte[] GetAssembledFrame()
        {
            byte[] customHeader = GetCustomHeader();
            uint outIndex = 0;
            bool outIsIFrame = false;
            int totalBytes = 0;

            // The first pass calls Reconstruct on every queued packet and sizes the output. For
            // each packet it counts the payload minus its header bytes, plus 3 when a start code
            // is needed. For example, payloads of 100 and 50 bytes with 2-byte headers and start
            // codes give 98 + 3 + 48 + 3 = 152.
            foreach (H264Packet p in sl.Values)
            {
                p.Reconstruct();
                totalBytes += p.DataPointer.Length - (int)p.DataHeadersSize;
                if(p.IsNALreq)
                    totalBytes += 3;            // NAL start sequence
            }

            byte[] nalHeader = null;
            // When the custom header is used and the first queued packet brings no start code of
            // its own, a start code is put between the custom header and that packet's data.
            if (customHeader != null && CustomHeaderNeeded)
            {
                totalBytes += customHeader.Length;

                if (PacketCount > 0)
                {
                    H264Packet p = (H264Packet)Packets[0];

                    if (p.IsNALreq == false)
                    {
                        nalHeader = H264Frame.NAL_INDICATOR;
                    }
                }                
            }

            if (nalHeader != null)
                totalBytes += nalHeader.Length;

            // Totals under 5 bytes produce no frame, and the queue is left as it is.
            if (totalBytes < 5)
                return null;

            byte[] outBuffer = new byte[totalBytes];

            if (customHeader != null && CustomHeaderNeeded)
            {
                Array.Copy(customHeader, 0, outBuffer, outIndex, customHeader.Length);
                outIndex += (uint)customHeader.Length;

                if (nalHeader != null)
                {
                    Array.Copy(nalHeader, 0, outBuffer, outIndex, nalHeader.Length);
                    outIndex += (uint)nalHeader.Length;
                }
            }

            bool RfoundPacket = false;
            // Packets are taken in queue order until PacketCount reaches zero, so each call
            // consumes the whole frame.
            while (true)
            {
                if (PacketCount <= 0)
                {
                    if (outIndex > 0)
                    {
                        // Sizing used DataPointer.Length but copying uses DataSize, so the buffer
                        // is trimmed to the bytes actually written.
                        if (outIndex != totalBytes)
                            Array.Resize(ref outBuffer, (int)outIndex);

                        return outBuffer;
                    }

                    return null;
                }

                H264Packet p = (H264Packet)GetNextPacket();
                uint DHS = p.DataHeadersSize;
                if (p.IsNALreq)
                {
                    Array.Copy(NAL_INDICATOR, 0, outBuffer, outIndex, NAL_INDICATOR.Length);
                    outIndex += (uint) NAL_INDICATOR.Length;
                }

                Array.Copy(p.DataPointer, DHS, outBuffer, outIndex, p.DataSize - DHS);
                outIndex += p.DataSize - DHS;

                // The empty using block disposes each packet once its bytes have been copied.
                using (p)
                {
                }
            }
        }

        public override void CreatePackets(byte[] data)
        {
            CreatePacketsPacketizationMode1(data);
        }

        public override byte[] GetCustomHeader()
        {
            return base.GetCustomHeader();
        }

        protected bool CreatePacketsPacketizationMode1(byte[] buffer)
        {
            H264Packet rtp = null;
            int idx = 0;
            uint nSeqNum = 1;
            sl.Clear();
            // Two bytes are reserved for the FU indicator and FU header that each fragment
            // carries.
            int PACKET_SIZE = RtpPacket.MAX_PACKET_SIZE - RtpPacket.MIN_HEADER_SIZE - 2;
            byte FU_Header1 = 0;
            byte FU_Header2 = 0;
            byte NalType = 0;
            bool bFirstFUPacket = true;
            byte[] fuIndicatorHeader = new byte[2];
            int length;
            int nextNalIdx = 0;

            while(idx < buffer.Length)
            {
                // When idx reaches the end of the current NAL unit, the next start code is
                // searched for (within a range of 512 bytes), and the unit's length runs to the
                // following start code or to the buffer end.
                if (idx >= nextNalIdx)
                {
                    if (BitStream.FindBytes(buffer, idx, 512, AvcParser.NAL_INDICATOR, out idx) == false)
                        break;

                    idx += AvcParser.NAL_INDICATOR.Length;

                    int nalUnitSize = 0;
                    int nextStartIndex;
                    if (!BitStream.FindBytes(buffer, idx, buffer.Length - idx, AvcParser.NAL_INDICATOR, out nextStartIndex))
                        nalUnitSize = buffer.Length - idx;
                    else
                        nalUnitSize = nextStartIndex - idx;
                    
                    nextNalIdx = idx + nalUnitSize;

                    // A unit of size zero writes nothing, and the loop moves straight on to the
                    // next start code.
                    if (nalUnitSize < 0)
                    {
                        break;
                    }

                    if (nalUnitSize > 0)
                    {

                        NalType = (byte)(buffer[idx] & 0x1F);
                        
                        // its a full packet

                        if (nalUnitSize <= PACKET_SIZE + 2)
                        {
                            rtp = new H264Packet();

                            rtp.SequenceNumber = nSeqNum++;
                            rtp.DataPointer = new byte[nalUnitSize];

                            Array.Copy(buffer, idx, rtp.DataPointer, 0, nalUnitSize);

                            AddPacket(rtp);                            

                            idx += nalUnitSize;
                        }
                        else
                        {
                            // For a unit that must be fragmented, its one-byte NAL header is
                            // consumed here and later rebuilt as the FU indicator and FU header.
                            // The following loop passes then emit the fragments.
                            FU_Header1 = buffer[idx++];
                            FU_Header2 = buffer[idx];
                            bFirstFUPacket = true;
                        }
                    }
                }
                else
                {
                    rtp = new H264Packet();

                    // The remaining bytes fit in one fragment, so the start bit is cleared and the
                    // end bit set. Because the header byte was consumed and the unit exceeded
                    // PACKET_SIZE + 2, this never happens on the first fragment. For example, 2P +
                    // 9 payload bytes give fragments of P, P and 9.
                    if (nextNalIdx - idx <= PACKET_SIZE)
                    {
                        length = nextNalIdx - idx;
                        fuIndicatorHeader[1] = (byte)(fuIndicatorHeader[1] & ~0x80);
                        fuIndicatorHeader[1] |= 0x40;
                    }
                    else
                    {
                        length = PACKET_SIZE;

                        if (bFirstFUPacket)
                        {
                            bFirstFUPacket = false;
                            // The indicator keeps the original F and NRI bits with type 28, and
                            // the FU header carries the real type with the start bit.
                            fuIndicatorHeader[0] = (byte)((FU_Header1 & 0xE0) | 28);
                            fuIndicatorHeader[1] = (byte)((FU_Header1 & 0x1f) | 0x80);
                        }
                        else
                        {
                            fuIndicatorHeader[1] = (byte)(fuIndicatorHeader[1] & ~0x80);
                        }

                        // Only the final packet of the buffer gets a marker, set after the loop.
                        rtp.Marker = false;
                    }

                    rtp.SequenceNumber = nSeqNum++;
                    rtp.DataPointer = new byte[length + 2];

                    rtp.DataPointer[0] = fuIndicatorHeader[0];
                    rtp.DataPointer[1] = fuIndicatorHeader[1];

                    Array.Copy(buffer, idx, rtp.DataPointer, 2, length);

                    AddPacket(rtp);

                    idx += length;
                }

            }

            // The marker on the last packet lets AddPacket flag the whole buffer as one complete
            // frame.
            if (Packets.Count > 0)
                Packets.Last().Marker = true;

            return true;
        }

        /// <summary>
        /// Only the first start code within searchRange bytes (or the whole array when searchRange
        /// &lt;= 0) is examined. A size is returned only when that unit is an SPS; otherwise the
        /// result is Size.Empty.
        /// </summary>
        public static Size ReadResolution(byte[] data, int searchRange = -1)
        {
            int idx = 0;
            
            int len = data.Length;
            
            if(searchRange > 0)
                len = Math.Min(searchRange, data.Length);
                
            bool bFound = BitStream.FindBytes(data, 0, len, AvcParser.NAL_INDICATOR, out idx);

            // The skip of 3 matches the length of this class's own three-byte start code.
            if(bFound)
                idx += 3;

            byte NalType = 0;
            NalType = (byte)(data[idx] & 0x1f);

            if (NalType == TYPE_SPS) // SPS
            {
                // Parsing starts after the one-byte NAL header.
                AvcParser.H264_SPS sps = AvcParser.H264_SPS.FromBinary(data, idx + 1);
                if (sps != null)
                {
                    return new Size(sps.Width, sps.Height);
                }
            }

            return Size.Empty;
        }
    }

}
