/*
 * Contract exposing a read-write CommandReaction property named NewCommandReaction.
 */
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    public interface INewCommandReaction
    {
        CommandReaction NewCommandReaction { get; set; }
    }
}
