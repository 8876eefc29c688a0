/*
 * Declares a stream set that grows by name, shrinks by camera, and reports current and maximum
 * counts.
 */
namespace Quasaren.Common.Interfaces.Devices
{
    public interface IDynamicStreams
    {
        int Count { get; }
        int MaxCount { get; }
        bool AddStream(string name);
        void RemoveStream(ICamera stream);
    }
}
