/*
 * Exposes a read-only disk status as a ParamStatus value.
 */
namespace Quasaren.Common.Interfaces
{
    public interface IStatusReport
    {
        Enums.ParamStatus HddStatus { get; }
    }
}
