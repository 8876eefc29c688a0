/*
 * Maps audio frame types to numeric RIFF audio format codes. Any frame type not listed, including
 * every video type, yields 0.
 */
namespace Quasaren.Common.Enums
{
    public class ConvertRIFF
    {
        public static short ToRIFFAudiEncoding(FrameType frame)
        {
            switch (frame)
            {
                case FrameType.aAAC: return 255;
                case FrameType.aG711_ALaw: return 6;
                case FrameType.aG711_ULaw: return 7;
                case FrameType.aG723: return 0x42;
                case FrameType.aGSM610: return 49;
                case FrameType.aIMA_ADPCM: return 0x11;
                case FrameType.aMS_ADPCM: return 2;
                case FrameType.aPCM: return 1;
                case FrameType.aG726_ADPCM: return 100;
                default: return 0;
            }
        }
    }
}
