/*
 * Holds a Reaction to be run. Desc labels it with the translated name of that reaction.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ExecuteReactionReaction : CommandReaction
    {
        public Reaction ReactionToExecute { get; set; }

        public ExecuteReactionReaction()
        {
        }

        public override void Execute(object source)
        {
        }

        public override string Desc
        {
            get
            {
                // When ReactionToExecute is null, the label ends after "ExecuteReaction: ".
                var reaction = string.Empty;

                if (ReactionToExecute != null)
                {
                    reaction += Translation.dictionary.Instance[ReactionToExecute.ToString()];
                }

                return Translation.dictionary.Instance["ExecuteReaction"] + ": " + reaction;
            }
        }
    }
}
