namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// A channel that reports motion (see ICameraStats.TimeStampLastMotion).
    /// </summary>
    public interface IMotion
    {
    }

    /// <summary>
    /// A channel whose status is reported per channel (see IStatusReport).
    /// </summary>
    public interface IChannelStatusReport : IStatusReport
    {
    }
}
