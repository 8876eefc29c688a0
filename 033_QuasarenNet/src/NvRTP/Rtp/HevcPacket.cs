/*
 * Holds one HEVC RTP payload, together with the flags the frame uses to reassemble it. Reconstruct
 * runs once per packet: it reads the payload header, rewrites a first fragment's bytes in place so
 * that the original two-byte NAL header comes just before the data, and sets DataHeadersSize to
 * the number of leading bytes to skip. It also decides whether a start code must be written before
 * the data. The DON fields feed a running absolute decoding order number.
 */
using System;
using Quasaren.Net.NvRTP.Common;

namespace Quasaren.Net.NvRTP.Rtp
{
    public class HevcPacket : RtpPacket
    {
        private bool expectDONFields = false;
        private byte fCurPacketNALUnitType;
        private int fPreviousNALUnitDON;
        private long fCurrentNALUnitAbsDon;

        //The total size of the RTPv and other custom data headers.
        uint dataHeadersSize = 0;
        bool bFirstPacket = false;
        bool bLastPacket = false;
        bool bIsNALreq = false;
        byte nalType = 0;
        bool bReconstructed = false;

        public bool ExpectDONFields { get { return expectDONFields; } set { expectDONFields = value; } }

        public byte NalType { get { return nalType; } set { nalType = value; } }

        public bool IsNALreq { get { return bIsNALreq; } set { bIsNALreq = value; } }

        public bool IsFirstPacket { get { return bFirstPacket; } set { bFirstPacket = value; } }

        public bool IsLastPacket { get { return bLastPacket; } set { bLastPacket = value; } }

        public uint DataHeadersSize { get { return dataHeadersSize; } set { dataHeadersSize = value; } }

        public int SkipBytes { get; set; }

        public HevcPacket()
        {

        }

        public HevcPacket(byte[] data) : base(data)
        {
            
        }

        public HevcPacket(RtpPacket pkt, uint dataHeadersSize) : base(pkt)
        {
            this.dataHeadersSize = dataHeadersSize;
        }

        /// <summary>
        /// Without DON fields the absolute DON just advances by one per call. With DON fields, the
        /// first value (when the counter is -1) is taken as is, and later values add their
        /// difference read as signed 16-bit. For example, previous 65535 and new 2 give
        /// (short)(-65533) = 3, so the counter advances by 3.
        /// </summary>
        private void ComputeAbsDonFromDON(int DON)
        {
            if (!expectDONFields)
            {
                fCurrentNALUnitAbsDon++;
            }
            else
            {
                if (fCurrentNALUnitAbsDon == -1)
                {
                    fCurrentNALUnitAbsDon = DON;
                }
                else
                {
                    int DONDiff = (short)(DON - fPreviousNALUnitDON);
                    long signedAbsDONDiff = DONDiff;
                    fCurrentNALUnitAbsDon += signedAbsDONDiff;
                }

                fPreviousNALUnitDON = DON;
            }
        }

        public bool Reconstruct()
        {
            HevcPacket packet = this;

            // The guard matters because reconstructing rewrites DataPointer in place, so a second
            // pass would misread the rewritten bytes.
            if (!bReconstructed)
            {
                byte FNRI = packet.DataPointer[0];
                byte NAL = (byte)((FNRI & 0x7E) >> 1);

                byte[] writeBuff2 = null;

                int dataLength = packet.DataPointer.Length;
                uint upTo = 0;
                int don = 0;
                bool firstPacket = false;
                bool lastFragPkt = false;
                bool nri = false;
                bool lastPacket = false;

                IsNALreq = false;
                switch (NAL)
                {
                    // https://tools.ietf.org/html/rfc7798#section-4.4.1
                    case 48: // STAP-A Single-time aggregation packet 5.7.1
                        // An aggregation packet needs a start code only when its payload does not
                        // already begin with one.
                        IsNALreq = !AvcParser.BeginsWithNalIndicator(packet.DataPointer);
                        if (expectDONFields)
                        {
                            if (dataLength < 4)
                                return false;

                            don = (packet.DataPointer[2] << 8) | packet.DataPointer[3];
                            upTo = 4;
                        }
                        else
                        {
                            upTo = 2;
                        }

                        break;
                    case 49: //fragmentation Unit
                        // Too-short fragments return false and stay unreconstructed, so
                        // DataHeadersSize keeps its earlier value.
                        if (dataLength < 3)
                            return false;

                        firstPacket = ((packet.DataPointer[2] & 0x80) > 0);
                        lastFragPkt = ((packet.DataPointer[2] & 0x40) > 0);

                        if (firstPacket)
                        {
                            nri = true;

                            byte nal_unit_type = (byte)((packet.DataPointer[2] & 0x3F));
                            byte[] nalHdr = new byte[2];
                            // The original header is rebuilt from the F and layer bits of the
                            // payload header plus the FU type. For example, 0x62 0x01 with FU
                            // header 0x93 gives back 0x26 0x01.
                            nalHdr[0] = (byte)((packet.DataPointer[0] & 0x81) | (nal_unit_type << 1));
                            nalHdr[1] = packet.DataPointer[1];

                            if (expectDONFields)
                            {
                                if (dataLength < 5)
                                    return false;

                                don = (packet.DataPointer[3] << 8) | packet.DataPointer[4];
                                packet.DataPointer[3] = nalHdr[0];
                                packet.DataPointer[4] = nalHdr[1];

                                upTo = 3;
                            }
                            else
                            { //Add Nal Indicator again
                                // Writing the rebuilt header over bytes 1–2 and skipping one byte
                                // makes the output begin with the original NAL header followed by
                                // the fragment data.
                                packet.DataPointer[1] = nalHdr[0];
                                packet.DataPointer[2] = nalHdr[1];
                                upTo = 1;
                            }

                            // This check runs after the rewrite, so a start code is emitted before
                            // the rebuilt header. Continuation fragments leave IsNALreq false, so
                            // no start code splits a unit.
                            IsNALreq = !AvcParser.BeginsWithNalIndicator(packet.DataPointer);
                        }
                        else
                        {
                            nri = false;

                            if (expectDONFields)
                            {
                                if (dataLength < 5)
                                    return false;

                                don = (packet.DataPointer[3] << 8) | packet.DataPointer[4];
                                upTo = 5;
                            }
                            else
                            {
                                // A continuation fragment skips the 2-byte payload header and the
                                // FU header, so only data follows.
                                upTo = 3;
                            }
                        }

                        lastPacket = lastFragPkt;
                        bFirstPacket = firstPacket;
                        bLastPacket = lastPacket;

                        break;
                    default:
                        // A single NAL unit is copied from its first byte, with a start code added
                        // unless one is already there.
                        IsNALreq = !AvcParser.BeginsWithNalIndicator(packet.DataPointer);
                        dataHeadersSize = 0;
                        break;
                }

                // For FU packets we too need to skip over the header bytes in the FU packet.
                
                dataHeadersSize = upTo;

                // The skip size set here replaces the value given to the constructor, which is why
                // GetAssembledFrame reconstructs packets before it reads DataHeadersSize.
                bReconstructed = true;

                ComputeAbsDonFromDON(don);
            }

            return bReconstructed;
        }
    }
}
