/*
 * Carries the id and name of another reaction that is to be cancelled. Desc labels it with the
 * stored name, so no lookup is needed to describe it.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class CancelOtherReaction : CommandReaction
    {

        public long OtherReactionId { get; set; }
        public string OtherReactionName { get; set; }

        public override void Execute(object source)
        {
        }
        public override string Desc
        {
            get
            {
                return Translation.dictionary.Instance["Cancel"] + ": " + OtherReactionName;
            }
        }

        public CancelOtherReaction()
        {

        }
    }
}
