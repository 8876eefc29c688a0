/*
 * Builds a TOutput node value from a TInput.
 */
namespace Calsavex.NIS.Common.Helpers
{
    public interface INodeValueFactory<TOutput, TInput>
    {
        TOutput CreateNodeValue(TInput input);
    }
}
