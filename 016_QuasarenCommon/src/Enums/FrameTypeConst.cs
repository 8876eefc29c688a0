/*
 * Classifies frame types. The stream kind comes from numeric ranges of the enum value, while
 * key-frame status, codec names and codec enums come from explicit case lists. IsVideoFrame and
 * IsAudioFrame are built on those codec mappings, so a frame type counts as video or audio only if
 * it maps to a codec, whatever its numeric range.
 */
namespace Quasaren.Common.Enums
{
    public static class FrameTypeConst
    {
        /// <summary>
        /// These are the lower bounds of the ranges GetStreamType uses: video 0x01-0x7F, audio
        /// 0x80-0xBF, events 0xC0-0xDF, and controls 0xE0 and above.
        /// </summary>
        public const byte VIDEO = 0x1;
        public const byte AUDIO = 0x80;
        public const byte EVENTS = 0xC0;
        public const byte CONTROLS = 0xE0;

        public static StreamType GetStreamType(FrameType ft)
        {
            // The cast keeps only the low byte of the enum value. A value of 0 lies below VIDEO
            // and returns Unknown.
            byte t = (byte)ft;
            if (t >= VIDEO && t < AUDIO) return StreamType.Video;
            else if (t >= AUDIO && t < EVENTS) return StreamType.Audio;
            else if (t >= EVENTS && t < CONTROLS) return StreamType.Events;
            else if (t >= CONTROLS) return StreamType.Controls;
            return StreamType.Unknown;
        }

        public static bool IsKeyFrame(FrameType ft)
        {
            // Returns true for the listed intra-coded, MJPEG and bitmap frames, and also for
            // Control_SetNoVideo. Every other type, including every audio type, returns false.
            switch (ft)
            {
                case FrameType.vMJPEG:
                case FrameType.vMPEG4_I:
                case FrameType.vMPEG2_I:
                case FrameType.vH263_I:
                case FrameType.vBITMAP:
                case FrameType.vMP4_ASP5L_I:
                case FrameType.vH264_I:
                case FrameType.vH265_I:
                case FrameType.Control_SetNoVideo: return true;
            }
            return false;
        }

        public static string GetCodecName(FrameType ft)
        {
            // UNKNOWN is handled before the switch, so it never reaches the default branch that
            // builds a name from the enum text.
            if (ft == FrameType.UNKNOWN) return "";
            switch (ft)
            {
                case FrameType.vMPEG4_I:
                case FrameType.vMPEG4_P:
                case FrameType.vMPEG4_B: return "MPEG4";
                case FrameType.vMPEG2_I:
                case FrameType.vMPEG2_P:
                case FrameType.vMPEG2_B: return "MPEG2";
                case FrameType.vH264_I:
                case FrameType.vH264_P:
                case FrameType.vH264_B:
                case FrameType.vH264_VI: return "H.264";
                case FrameType.vH265_I:
                case FrameType.vH265_P:
                case FrameType.vH265_B:
                case FrameType.vH265_VI: return "H.265/HEVC";
                case FrameType.vH263_I:
                case FrameType.vH263_P: return "H.263";
                case FrameType.aG711_ALaw: return "G.711 ALAW";
                case FrameType.aG711_ULaw: return "G.711 ULAW";
                case FrameType.aG723: return "G.723";
                case FrameType.aG726_ADPCM: return "G.726";
                case FrameType.aIMA_ADPCM: return "IMA ADPCM";
                case FrameType.aPCM: return "PCM";
                case FrameType.aMS_ADPCM: return "MS ADPCM";
                case FrameType.aAAC: return "AAC";
                case FrameType.vBITMAP:
                case FrameType.vYV12:
                case FrameType.vYUY2:
                case FrameType.vMPEG_ES_HDR:
                case FrameType.vMP2_PES_STREAM:
                case FrameType.vMP4_ASP5L_I:
                case FrameType.vMP4_ASP5L_P:
                case FrameType.vMP4_ASP5L_B:
                case FrameType.aMP1:
                case FrameType.aMP2:
                case FrameType.aMP3:
                case FrameType.aGSM610:
                // Unlisted types get a name made from the enum name minus its first letter, with
                // underscores turned into spaces. vMP4_ASP5L_I becomes "MP4 ASP5L I" and vMJPEG
                // becomes "MJPEG".
                default:
                    string codec = ft.ToString();
                    codec = codec.Substring(1).Replace("_", " ");
                    return codec;
            }
        }

        public static VideoCodecType GetVideoCodecType(FrameType ft)
        {
            switch (ft)
            {
                case FrameType.vMPEG4_I:
                case FrameType.vMPEG4_P:
                case FrameType.vMPEG4_B:
                    return VideoCodecType.MPEG4;
                case FrameType.vMPEG2_I:
                case FrameType.vMPEG2_P:
                case FrameType.vMPEG2_B:
                    return VideoCodecType.MPEG2;
                case FrameType.vH264_I:
                case FrameType.vH264_P:
                case FrameType.vH264_B:
                case FrameType.vH264_VI:
                    return VideoCodecType.H264;
                case FrameType.vH263_I:
                case FrameType.vH263_P:
                    // H.263 frames map to the MPEG4 codec type.
                    return VideoCodecType.MPEG4;
                case FrameType.vMJPEG:
                    return VideoCodecType.MJPEG;
                case FrameType.vH265_I:
                case FrameType.vH265_P:
                case FrameType.vH265_B:
                case FrameType.vH265_VI:
                    return VideoCodecType.H265;
                // vBITMAP, vYV12, vYUY2 and the vMP4_ASP5L types land here with None, so
                // IsVideoFrame reports false for them.
                default:
                    return VideoCodecType.None;
            }
        }

        public static bool IsAudioFrame(FrameType ft)
        {
            // Only the eight types named in GetAudioCodecType count; aMP1, aMP2, aMP3 and aGSM610
            // return false here.
            if (GetAudioCodecType(ft) != AudioCodecType.None) return true;            
            return false;
        }

        public static bool IsVideoFrame(FrameType ft)
        {
            if (GetVideoCodecType(ft) != VideoCodecType.None) return true;
            return false;
        }

        public static AudioCodecType GetAudioCodecType(FrameType ft)
        {
            switch (ft)
            {
                case FrameType.aG711_ALaw:
                    return AudioCodecType.ALAW;
                case FrameType.aG711_ULaw:
                    return AudioCodecType.ULAW;
                case FrameType.aG723:
                    return AudioCodecType.G723;
                case FrameType.aG726_ADPCM:
                    return AudioCodecType.G726;
                case FrameType.aIMA_ADPCM:
                    return AudioCodecType.IMA_ADPCM;
                case FrameType.aPCM:
                    return AudioCodecType.PCM;
                case FrameType.aMS_ADPCM:
                    return AudioCodecType.MS_ADPCM;
                case FrameType.aAAC:
                    return AudioCodecType.AAC;
                default:
                    return AudioCodecType.None;
            }
        }
    }
}
