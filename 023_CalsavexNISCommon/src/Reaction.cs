/*
 * Named, identified group of command reactions. The command list is created on first read, so the
 * getter never returns null. It has no setter, so callers fill the existing list instead of
 * replacing it.
 */
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Модель реакции на событие
    /// </summary>
    [Serializable]
    public class Reaction : IIdentifiable
    {
        /// <summary>
        /// Имя
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Идентификатор
        /// </summary>
        public long Id { get; set; }
        
        #region Сериализуемые свойства

        /// <summary>
        /// Backing list, created on first access through LCommandReactions.
        /// </summary>
        private List<CommandReaction> lCommandReactions;

        /// <summary>
        /// Команды, выполняемые при срабатывании реакции
        /// </summary>
        public List<CommandReaction> LCommandReactions
        {
            get
            {
                if (lCommandReactions == null)
                {
                    lCommandReactions = new List<CommandReaction>();
                }
                return lCommandReactions;
            }
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }
    }
}
