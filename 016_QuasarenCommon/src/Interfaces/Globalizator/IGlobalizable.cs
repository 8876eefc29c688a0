/*
 * Contract for objects that expose a single Initialize call with no arguments.
 */
namespace Quasaren.Common.Interfaces.Globalizator
{
    public interface IGlobalizable
    {
        void Initialize();
    }
}
