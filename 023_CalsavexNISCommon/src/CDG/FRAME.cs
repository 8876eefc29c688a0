/*
 * Positions 0 to 5 of the frame header fields, in order. FRM_DATA marks where the data bytes
 * begin.
 */
namespace Calsavex.NIS.Common.CDG
{
    public enum FRAME
    {
        FRM_STX = 0
        , FRM_LENGTH_H = 1
        , FRM_LENGTH_L = 2
        , FRM_COUNTER = 3
        , FRM_CMD = 4
        , FRM_DATA = 5
    }
}
