/*
 * Declares one parameterless save call that returns a bool.
 */
namespace Quasaren.Common.Interfaces
{
    public interface ISave
    {
        bool Save();
    }
}
