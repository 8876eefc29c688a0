/*
 * Combined decoder that holds one audio, one event and one video decoder and sends each frame to
 * one of them by the StreamType in its header. Frames of any other stream type return OK without
 * decoding. Any exception from a sub-decoder, including a null one, becomes UNDEFINED.
 * GetDecodedData returns null here, so decoded results come from the DecoderVideo, DecoderAudio
 * and DecoderEvent properties.
 */
using Quasaren.Common.Base.DataStream;
using Quasaren.Common.Enums;

namespace Quasaren.Devices
{
    public class NDecoder : FrameDecoder
    {
        protected VideoDecoder decoderVideo;
        protected AudioDecoder decoderAudio;
        protected EventDecoder decoderEvent;

        public VideoDecoder DecoderVideo
        {
            get
            {
                return decoderVideo;
            }
        }

        public AudioDecoder DecoderAudio
        {
            get
            {
                return decoderAudio;
            }
        }

        public EventDecoder DecoderEvent
        {
            get
            {
                return decoderEvent;
            }
        }

        public NDecoder(VideoDecoder vd, AudioDecoder ad, EventDecoder ed)
        {
            decoderVideo = vd;
            decoderAudio = ad;
            decoderEvent = ed;
        }

        public override ReturnCode DecodeFrame(ref DataFrame data)
        {
            try
            {
                if (data.head.StreamType == StreamType.VIDEO)
                    return decoderVideo.DecodeFrame(ref data);
                else if (data.head.StreamType == StreamType.AUDIO)
                    return decoderAudio.DecodeFrame(ref data);
                else if (data.head.StreamType == StreamType.EVENT)
                    return decoderEvent.DecodeFrame(ref data);

                return ReturnCode.OK;
            }
            catch
            {
                return ReturnCode.UNDEFINED;
            }
        }

        public override object GetDecodedData()
        {
            return null;
        }

        /// <summary>
        /// Order is audio, event, then video. Exceptions are not caught, so one from an earlier
        /// decoder skips the later ones.
        /// </summary>
        public override void InitDecoder()
        {
            decoderAudio.InitDecoder();
            decoderEvent.InitDecoder();
            decoderVideo.InitDecoder();
        }
    }
}
