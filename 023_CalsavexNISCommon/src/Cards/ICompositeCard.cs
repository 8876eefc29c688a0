/*
 * A card built from several ICard parts that is also an ICard, with a group id, a holder id and a
 * description.
 */
using Calsavex.NIS.Common.Entities;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Cards
{
    public interface ICompositeCard : IIdentifiable, ICard
    {
        long GroupId { get; set; }
        long HolderId { get; set; }
        string Description { get; set; }

        /// <summary>
        /// CardCollection lists all parts, and GetCard&lt;T&gt; picks the part of type T.
        /// </summary>
        IEnumerable<ICard> CardCollection { get; }
        T GetCard<T>() where T : ICard;
    }
}
