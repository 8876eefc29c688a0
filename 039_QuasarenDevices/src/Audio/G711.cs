namespace Quasaren.Audio.G711
{
    /// <summary>
    /// G.711 A-law encoding (ITU-T G.711) of 16-bit linear PCM, one byte per sample.
    /// </summary>
    public static class ALawEncoder
    {
        public static byte[] ALawEncode(short[] pcm)
        {
            byte[] result = new byte[pcm.Length];
            for (int i = 0; i < pcm.Length; i++)
                result[i] = Encode(pcm[i]);
            return result;
        }

        public static byte Encode(short sample)
        {
            int value = sample >> 3;
            int sign = 0x80;
            if (value < 0)
            {
                value = -value - 1;
                sign = 0x00;
            }
            int segment = 0;
            for (int limit = 0x1F; segment < 8 && value > limit; limit = (limit << 1) | 1)
                segment++;
            int code;
            if (segment >= 8)
                code = 0x7F;
            else if (segment < 2)
                code = (segment << 4) | ((value >> 1) & 0x0F);
            else
                code = (segment << 4) | ((value >> segment) & 0x0F);
            return (byte)((code | sign) ^ 0x55);
        }
    }

    /// <summary>
    /// G.711 mu-law encoding (ITU-T G.711) of 16-bit linear PCM, one byte per sample.
    /// </summary>
    public static class MuLawEncoder
    {
        private const int Bias = 0x84;
        private const int Clip = 32635;

        public static byte[] MuLawEncode(short[] pcm)
        {
            byte[] result = new byte[pcm.Length];
            for (int i = 0; i < pcm.Length; i++)
                result[i] = Encode(pcm[i]);
            return result;
        }

        public static byte Encode(short sample)
        {
            int value = sample;
            int sign = 0;
            if (value < 0)
            {
                value = -value;
                sign = 0x80;
            }
            if (value > Clip)
                value = Clip;
            value += Bias;
            int exponent = 7;
            for (int mask = 0x4000; exponent > 0 && (value & mask) == 0; mask >>= 1)
                exponent--;
            int mantissa = (value >> (exponent + 3)) & 0x0F;
            return (byte)~(sign | (exponent << 4) | mantissa);
        }
    }
}
