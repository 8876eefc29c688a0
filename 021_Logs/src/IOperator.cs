/*
 * Requires a settable OperatorId on any log type that implements it.
 */
namespace Logs
{
    public interface IOperator
    {
        long OperatorId { get; set; }
    }
}
