namespace Quasaren.Common.Base.DIO
{
    /// <summary>
    /// Direction of a digital I/O line.
    /// </summary>
    public enum DIOType
    {
        Undirected = 0,
        Input = 1,
        Output = 2,

        DioInputType = Input
    }
}
