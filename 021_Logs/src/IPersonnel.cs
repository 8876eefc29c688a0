/*
 * Requires a settable PersonId on any log type that implements it.
 */
namespace Logs
{
    public interface IPersonnel
    {
        long PersonId { get; set; }
    }
}
