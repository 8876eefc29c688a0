/*
 * Context for manual triggering. It carries only a source, and Id is fixed at 0.
 */
namespace Calsavex.NIS.Common
{
    public class ManualContext : TriggerContextBase
    {
        public ManualContext(object source) :
            base(source, 0)
        {
        }
    }
}
