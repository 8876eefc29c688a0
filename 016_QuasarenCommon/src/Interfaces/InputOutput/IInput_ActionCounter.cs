/*
 * Boolean input that adds only an integer id.
 */
namespace Quasaren.Common.Interfaces.InputOutput
{
    public interface IInput_ActionCounter : IInputBoolElement
    {
        int Id { get; }
    }
}
