/*
 * Final state that needs no repositories; its Process always returns false and changes nothing on
 * the context.
 */
using Server.Core.Repositories;

namespace Server.Core.Devices.ValbeBex
{
    internal class NoChange : ChangeState
    {
        public NoChange()
            : base(null)
        {
        }

        public override bool Process(ChangeContext context)
        {
            return false;
        }
    }
}
