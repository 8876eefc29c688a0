namespace Quasaren.FileSystem.Recorder
{
    /// <summary>
    /// What a frame block of a data file holds (byte 18 of its Header). 0 is no block at all, so
    /// Header.IsCorrect refuses it.
    /// </summary>
    public enum StreamFrameType : byte
    {
        Unknown = 0,
        /// <summary>
        /// A frame of the camera's stream: a DataFrame as DataFrame.ToArray writes it.
        /// </summary>
        Stream = 1,
        /// <summary>
        /// The index of one recorded minute: a MinInfoFrame, binary serialized.
        /// </summary>
        MinInfoFrame = 2
    }
}
