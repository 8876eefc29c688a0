namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Receives raw overlay text from a source identified by its address.
    /// </summary>
    public interface IPosTextStream
    {
        void UpdatePosTextStream(object o, string ip);
    }
}
