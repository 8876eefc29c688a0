/*
 * Empty serializable base class extended by the block and test states.
 */
using System;

namespace Torlaren.Integrations.Polon.Common
{
    [Serializable]
    public class ElementActionState
    {
        public ElementActionState()
        {
        }
    }
}
