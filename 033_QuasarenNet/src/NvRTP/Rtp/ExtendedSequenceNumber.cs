/*
 * Turns 16-bit RTP sequence numbers into 32-bit extended ones by counting wrap-arounds, and
 * classifies each number against the highest one seen so far. Each call to GetNextSequenceNumber
 * updates the shared max_seq, wrap_around_count, bad_seq and state, and GetState reports the
 * result of the latest call.
 */
namespace Quasaren.Net.NvRTP.Rtp
{
    public class ExtendedSequenceNumber
    {
        ushort bad_seq;            /* last bad sequence number + 1         */
        bool firstRun;
        ushort max_dropout;       /* max sequence number dropout                  */
        ushort max_misorder;      /* max mis-ordered packets allowed                      */
        ushort max_seq;             /* highest seq. number seen                             */
        SequenceState state;
        uint wrap_around_count;  /* shifted count of seq. number cycles  
                                      */

        public ExtendedSequenceNumber()
        {
            //set defaults
            max_dropout = 3000; // 1 sec at 333 fr per sec.
            max_misorder = 100;
            wrap_around_count = 0;
            bad_seq = 0;
            max_seq = 0;
            firstRun = true;
        }

        public uint GetNextSequenceNumber(ushort seq)
        {
            // The first number is treated as if it followed seq - 1, so it always takes the
            // in-order branch; for example seq 5 sets max_seq to 4, gives udelta 1 and returns 5.
            if (firstRun)
            {
                max_seq = (ushort)(seq - 1);
                firstRun = false;
            }

            // The distance is unsigned 16-bit, so numbers just behind max_seq become large;
            // max_seq 100 and seq 95 give 65531, which is above 65535 - 100, so the number is
            // classed as misordered and max_seq is kept.
            ushort udelta = (ushort)(seq - max_seq);

            // This branch also handles the wrap: max_seq 65535 and seq 2 give udelta 3, which is
            // in range, and because seq < max_seq the wrap count rises, so 65538 is returned.
            if (udelta < max_dropout)
            {
                /* in order, with permissible gap */
                if (seq < max_seq)
                {
                    /* Sequence number wrapped around */
                    wrap_around_count++;
                }
                max_seq = seq;
                state = SequenceState.SEQUENCE_OK;
            }
            else if (udelta > 65535 - max_misorder)
            {
                state = SequenceState.SEQUENCE_MISORDERED;
            }
            else
            {
                // A number outside both windows only records seq + 1 in bad_seq, and state keeps
                // its previous value, unless this number equals the bad_seq stored by the previous
                // outlier.
                if (seq == bad_seq)
                {
                    state = SequenceState.SEQUENCE_EQUAL;
                }
                else
                {
                    bad_seq = (ushort)(seq + 1);
                }
            }

            // The current wrap count is applied to every outcome, including misordered and
            // out-of-range numbers.
            return (uint)(seq + wrap_around_count * ((uint)65536));
        }

        public SequenceState GetState()
        {
            return state;
        }

        public void SetParameters(ushort maxDropout, ushort maxMisorder)
        {
            max_dropout = maxDropout;
            max_misorder = maxMisorder;
        }

        public void SetState(SequenceState val)
        {
            state = val;
        }
    }
}
