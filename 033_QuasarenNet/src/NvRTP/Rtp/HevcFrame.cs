/*
 * Converts H.265/HEVC between RTP payloads and an Annex B byte stream, in the same way as the
 * H.264 frame but with two-byte NAL headers. CreatePackets sends small units whole and splits
 * large ones into fragmentation units (type 49) with a three-byte header. Every packet passes
 * through AddPacket, which captures single-packet VPS/SPS/PPS payloads, notes IDR fragments,
 * queues a HevcPacket and sets FrameComplete. GetAssembledFrame has each packet Reconstruct its
 * original NAL header and rejoins the payloads with start codes. The static helpers locate
 * parameter sets in a raw stream and read the picture size from the SPS.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Quasaren.Net.NvRTP.Common;

namespace Quasaren.Net.NvRTP.Rtp
{
    public class HevcFrame : RtpFrame
    {
        public const byte NAL_SPS = 33;
        public const byte NAL_PPS = 34;
        public const byte NAL_VPS = 32;
        public const byte NAL_SEI = 39;
        /// <summary>
        /// The type field sits in bits 1–6 of the first header byte, so a type is extracted as
        /// (byte &amp; 0x7E) &gt;&gt; 1 and compared as type &lt;&lt; 1.
        /// </summary>
        public const byte NAL_MASK = 0x7E;

        public static readonly byte[] NAL_INDICATOR = new byte[] { 0x00, 0x00, 0x01 };

        private byte[] dataSPS;
        private byte[] dataPPS;
        private byte[] dataVPS;

        public static byte[] FindSPS(byte[] data)
        {
            // The type is shifted left by one to line it up with the masked first header byte.
            return AvcParser.FindNal(NAL_SPS << 1, data, NAL_MASK);
        }

        public static byte[] FindPPS(byte[] data)
        {
            return AvcParser.FindNal(NAL_PPS << 1, data, NAL_MASK);
        }

        public static byte[] FindVPS(byte[] data)
        {
            return AvcParser.FindNal(NAL_VPS << 1, data, NAL_MASK);
        }

        public static bool IsFullFrame(byte[] data)
        {
            // A buffer counts as a full frame when an SPS appears within the first 512 bytes
            // searched.
            int index = AvcParser.FindNalIndex(NAL_SPS << 1, data, NAL_MASK, 512);
            if (index < 0)
                return false;

            return true;
        }

        public static Size ReadResolution(byte[] data)
        {
            byte[] binSPS = FindSPS(data);

            if (binSPS != null)
            {
                // FindSPS returns the unit itself, so parsing starts at offset 0.
                AvcParser.HEVC_SPS sps = AvcParser.HEVC_SPS.FromBinary(binSPS, 0);
                if (sps != null)
                {
                    return new Size(sps.Width, sps.Height);
                }
            }

            return Size.Empty;
        }

        public bool HaveSPS
        {
            get
            {
                if (dataSPS != null)
                    return true;

                return false;
            }
        }

        public bool HavePPS
        {
            get
            {
                if (dataPPS != null)
                    return true;

                return false;
            }
        }

        public bool HaveVPS
        {
            get
            {
                if (dataVPS != null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// This is true only after a VPS, an SPS and a PPS have each arrived as a single-NAL packet
        /// on this frame; fragmented parameter sets are not captured.
        /// </summary>
        public bool IsNewIFrameHeader
        {
            get
            {
                if (HavePPS && HaveSPS && HaveVPS)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// The stored parameter sets are emitted as start code + VPS, start code + SPS, start code
        /// + PPS. Each one still has its two-byte NAL header, because the whole payload was stored.
        /// </summary>
        public byte[] GetIFrameHeader()
        {
            if (IsNewIFrameHeader)
            {
                List<byte> ret = new List<byte>();

                ret.AddRange(NAL_INDICATOR);
                ret.AddRange(dataVPS);

                ret.AddRange(NAL_INDICATOR);
                ret.AddRange( dataSPS);

                ret.AddRange(NAL_INDICATOR);
                ret.AddRange(dataPPS);

                return ret.ToArray();
            }

            return null;
        }

        byte nal_unit_type = 0;
        bool bCustomHdrNeeded = true;

        public HevcFrame()
        {

        }

        /// <summary>
        /// This is set only by a first fragment of type 19 in AddPacket; a single-NAL IDR packet
        /// leaves it unchanged.
        /// </summary>
        public bool IsIDR
        {
            get; set;
        }

        public bool CustomHeaderNeeded
        {
            get
            {
                // The custom header is requested only for IDR frames that are still missing an SPS
                // or PPS.
                return (IsIDR && (HaveSPS == false || HavePPS == false));
            }
        }

        //NAL##  1 Singel NAL | 2 -48 Agg Packet | 28, 49: Frag Unit
        public override void AddPacket(RtpPacket p)
        {
            // For example, a first byte of 0x62 gives (0x62 & 0x7E) >> 1 = 49, a fragmentation
            // unit.
            byte NAL = (byte)((p.DataPointer[0] & NAL_MASK) >> 1);

            uint dataHeaderSize = 0;
            bool saveThisPacket = false;
            bool bLastPacket = false;

            int dataLength = p.DataPointer.Length;
            bool firstPacket = false;
            bool lastFragPkt = false;
            bool FUNeedsDON = false;
            uint idx = 0;
            int don = 0;
            bool isKnownNalType = false;
            bool isParameterNal = false;

            // Parameter sets are kept as whole payloads for GetIFrameHeader. The SEI type is
            // grouped with them only so that its marker bit does not complete the frame.
            if (NAL == NAL_SPS)
            {
                dataSPS = p.DataPointer;
                isParameterNal = true;
            }
            else if (NAL == NAL_PPS)
            {
                dataPPS = p.DataPointer;
                isParameterNal = true;
            }
            else if (NAL == NAL_VPS)
            {
                dataVPS = p.DataPointer;
                isParameterNal = true;
            }
            else if (NAL == NAL_SEI)
            {
                isParameterNal = true;
            }

            switch (NAL)
            {
                // STAP-A Single-time aggregation packet 5.7.1
                case (byte)48:
                    if (FUNeedsDON)
                    {
                        if (dataLength < 4)
                            return;

                        don = (p.DataPointer[2] << 8) | p.DataPointer[3];
                        idx = 4;
                    }
                    else
                    {
                        // This skips the two-byte payload header of an aggregation packet.
                        idx = 2;
                    }

                    break;
                //fragmentation Unit
                case (byte)49:
                    // Fragments too short to hold an FU header are dropped without being queued.
                    if (dataLength < 3)
                        return;

                    firstPacket = ((p.DataPointer[2] & 0x80) > 0);
                    lastFragPkt = ((p.DataPointer[2] & 0x40) > 0);

                    if (firstPacket)
                    {
                        saveThisPacket = true;
                        // The FU header's low six bits are the type of the fragmented unit; 19
                        // marks an IDR.
                        nal_unit_type = (byte)((p.DataPointer[2] & 0x3F));

                        if (nal_unit_type == 19)//IDR_W_RADL
                        {
                            IsIDR = true;
                        }

                        if (FUNeedsDON)
                        {
                            if (dataLength < 5)
                                return;

                            don = (p.DataPointer[3] << 8) | p.DataPointer[4];
                            idx = 3;
                        }
                        else
                        {
                            // A first fragment skips one byte here, and a continuation skips the
                            // 2-byte payload header plus the FU header. Reconstruct later replaces
                            // this value with its own.
                            idx = 1;
                        }
                    }
                    else
                    {
                        saveThisPacket = false;

                        if (FUNeedsDON)
                        {
                            if (dataLength < 5)
                                return;

                            don = (p.DataPointer[3] << 8) | p.DataPointer[4];
                            idx = 5;
                        }
                        else
                        {
                            idx = 3;
                        }
                    }

                    bLastPacket = lastFragPkt;

                    break;
                default:
                    // A single NAL with the marker bit completes the frame unless it is a
                    // parameter set or SEI.
                    if (p.Marker && !isParameterNal)
                        FrameComplete = true;

                    saveThisPacket = true;
                    bLastPacket = true;
                    idx = 0;
                    isKnownNalType = true;
                    break;
            }

            HevcPacket hevcPacket = new HevcPacket(p, idx);
            hevcPacket.ExpectDONFields = FUNeedsDON;
            // IsFirstPacket takes saveThisPacket, so it is also true for single-NAL packets.
            hevcPacket.IsFirstPacket = saveThisPacket;
            hevcPacket.IsLastPacket = bLastPacket;
            // This is the initial value only: Reconstruct recomputes IsNALreq from whether the
            // payload already starts with a start code.
            hevcPacket.IsNALreq = isKnownNalType;
            hevcPacket.NalType = NAL;

            AddPacketToQueue(hevcPacket);

            // Fragment and aggregation packets complete the frame only on the marker bit together
            // with the end flag or type 48.
            if (p.Marker && (lastFragPkt || NAL == 48))
            {
                FrameComplete = true;
            }
        }

        public override byte[] GetAssembledFrame()
        {
            byte[] customHeader = GetCustomHeader();
            uint outIndex = 0;
            int totalBytes = 0;

            // The first pass reconstructs each packet and sums payload bytes after the header,
            // plus 3 for each required start code. This reconstruct must come before the copy
            // loop, because it sets DataHeadersSize and IsNALreq.
            foreach (HevcPacket p in sl.Values)
            {
                p.Reconstruct();
                totalBytes += p.DataPointer.Length - (int)p.DataHeadersSize;
                if (p.IsNALreq)
                    totalBytes += 3;            // NAL start sequence
            }

            byte[] nalHeader = null;
            // When the custom header is used and the first packet has no start code requirement, a
            // start code is placed after the custom header.
            if (customHeader != null && CustomHeaderNeeded)
            {
                totalBytes += customHeader.Length;

                if (PacketCount > 0)
                {
                    HevcPacket p = (HevcPacket)Packets[0];

                    if (p.IsNALreq == false)
                    {
                        nalHeader = AvcParser.NAL_INDICATOR;
                    }
                }                
            }

            if (nalHeader != null)
                totalBytes += nalHeader.Length;

            // Fewer than 5 bytes produce no frame, and the queue is left untouched.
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

            // The loop drains the queue completely; each packet gets a start code if it needs one,
            // then its bytes after DataHeadersSize, and is then disposed.
            while (true)
            {
                if (PacketCount <= 0)
                {
                    if (outIndex > 0)
                    {
                        // The buffer was sized from DataPointer.Length but filled from DataSize,
                        // so it is trimmed to the written length.
                        if (outIndex != totalBytes)
                            Array.Resize(ref outBuffer, (int)outIndex);

                        return outBuffer;
                    }

                    return null;
                }

                HevcPacket p = (HevcPacket)GetNextPacket();
                uint DHS = p.DataHeadersSize;
                if (p.IsNALreq)
                {
                    Array.Copy(AvcParser.NAL_INDICATOR, 0, outBuffer, outIndex, AvcParser.NAL_INDICATOR.Length);
                    outIndex += (uint)AvcParser.NAL_INDICATOR.Length;
                }

                Array.Copy(p.DataPointer, DHS, outBuffer, outIndex, p.DataSize - DHS);
                outIndex += p.DataSize - DHS;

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
            HevcPacket rtp = null;
            int idx = 0;
            uint nSeqNum = 1;
            sl.Clear();
            // Two bytes of the packet budget are held back; each fragment actually carries three
            // header bytes, the two-byte payload header and the FU header.
            int PACKET_SIZE = RtpPacket.MAX_PACKET_SIZE - RtpPacket.MIN_HEADER_SIZE - 2;
            byte FU_Header1 = 0;
            byte FU_Header2 = 0;
            byte NalTempID = 0;
            byte NalType = 0;
            bool bFirstFUPacket = true;
            byte[] fuIndicatorHeader = new byte[3];
            int length;
            int nextNalIdx = 0;

            while (idx < buffer.Length)
            {
                // At the end of the current NAL unit, the next start code is searched for within
                // 512 bytes, and the unit's length runs to the following start code or to the end
                // of the buffer.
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

                    if (nalUnitSize < 0)
                    {
                        break;
                    }
                    else if (nalUnitSize > 0)
                    {
                        NalType = (byte)((buffer[idx] & NAL_MASK) >> 1); // total nal header are 12 bits where bit 1 is TempID and bit 2-6 are type

                        // its a full packet
                        if (nalUnitSize <= PACKET_SIZE + 2)
                        {
                            rtp = new HevcPacket();

                            rtp.SequenceNumber = nSeqNum++;
                            rtp.DataPointer = new byte[nalUnitSize];

                            Array.Copy(buffer, idx, rtp.DataPointer, 0, nalUnitSize);

                            AddPacket(rtp);

                            idx += nalUnitSize;
                        }
                        else
                        {
                            // Both NAL header bytes are consumed, so fragments carry only the
                            // payload after the header, and the header is rebuilt from the FU
                            // fields.
                            FU_Header1 = buffer[idx++];
                            FU_Header2 = buffer[idx++];
                            NalTempID = buffer[idx];
                            NalType = (byte)((FU_Header1 & NAL_MASK) >> 1);
                            bFirstFUPacket = true;
                        }
                    }
                }
                else
                {
                    rtp = new HevcPacket();

                    // Once the remainder fits, the fragment is marked last by clearing the start
                    // bit and setting the end bit. The first fragment never takes this path,
                    // because the unit was larger than PACKET_SIZE + 2 and only two bytes were
                    // consumed.
                    if (nextNalIdx - idx <= PACKET_SIZE)
                    {
                        length = nextNalIdx - idx;
                        fuIndicatorHeader[2] = (byte)(fuIndicatorHeader[2] & ~0x80);
                        fuIndicatorHeader[2] |= 0x40;
                    }
                    else
                    {
                        length = PACKET_SIZE;

                        if (bFirstFUPacket)
                        {
                            bFirstFUPacket = false;

                            // The payload header keeps the F bit and the top layer-id bit of the
                            // original first byte and sets type 49; the second byte is copied
                            // unchanged. For example, a header of 0x26 0x01 (type 19) becomes 0x62
                            // 0x01 with FU header 0x93.
                            fuIndicatorHeader[0] = (byte)((FU_Header1 & 0x81) + (49 << 1));
                            fuIndicatorHeader[1] = FU_Header2;
                            fuIndicatorHeader[2] = (byte)((NalType) | 0x80);
                        }
                        else
                        {
                            fuIndicatorHeader[2] = (byte)(fuIndicatorHeader[2] & ~0x80);
                        }

                        // Only the buffer's last packet is given a marker, after the loop.
                        rtp.Marker = false;
                    }

                    rtp.SequenceNumber = nSeqNum++;
                    rtp.DataPointer = new byte[length + 3];

                    rtp.DataPointer[0] = fuIndicatorHeader[0];
                    rtp.DataPointer[1] = fuIndicatorHeader[1];
                    rtp.DataPointer[2] = fuIndicatorHeader[2];

                    Array.Copy(buffer, idx, rtp.DataPointer, 3, length);

                    AddPacket(rtp);

                    idx += length;
                }
            }

            // Setting the marker on the final packet lets AddPacket flag this buffer as one
            // complete frame.
            if (Packets.Count > 0)
                Packets.Last().Marker = true;

            return true;
        }
    }
}
