/*
 * Bool trigger context for a trigger id; the base receives null first.
 */
namespace Calsavex.NIS.Common
{
    public class TriggContext : TriggerContext<bool>
    {

        public TriggContext(long triggerId, bool isActive) : 
            base(null, triggerId, isActive)
        {
        }
    }
}
