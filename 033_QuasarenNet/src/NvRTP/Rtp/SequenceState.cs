namespace Quasaren.Net.NvRTP.Rtp
{
    /// <summary>
    /// Result of the last sequence number given to ExtendedSequenceNumber.
    /// </summary>
    public enum SequenceState
    {
        SEQUENCE_OK,
        SEQUENCE_MISORDERED,
        SEQUENCE_EQUAL,
    }
}
