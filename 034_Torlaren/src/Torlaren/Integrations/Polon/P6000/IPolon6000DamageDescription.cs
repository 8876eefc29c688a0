/*
 * Pairs an Id with the list of fault descriptions possible for it.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;

namespace Torlaren.Integrations.Polon.P6000
{
    public interface IPolon6000DamageDescription
    {
        List<DamageDescription> PossibleFaultDescriptions { get; }
        long Id { get; set; }
    }
}
