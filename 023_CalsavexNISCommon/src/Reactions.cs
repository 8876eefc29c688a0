/*
 * Holds a list of reactions whose getter replaces a null list with a new empty one. Assigning null
 * is allowed, and the next read returns a fresh empty list.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Модель списка реакций
    /// </summary>
    public class Reactions
    {
        #region Сериализуемые свойства

        private List<Reaction> lReactions;

        /// <summary>
        /// Реакции
        /// </summary>
        public List<Reaction> LReactions
        {
            get
            {
                if (lReactions == null)
                {
                    lReactions = new List<Reaction>();
                }
                return lReactions;
            }
            set
            {
                lReactions = value;
            }
        }

        #endregion
    }
}
