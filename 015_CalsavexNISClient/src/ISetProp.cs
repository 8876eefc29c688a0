/*
 * Contract with one parameterless method, SetProp, that returns nothing.
 */
namespace Calsavex.NIS.Client
{
    public interface ISetProp
    {
        void SetProp();
    }
}
