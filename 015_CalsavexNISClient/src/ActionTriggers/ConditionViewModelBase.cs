/*
 * Shared base for condition editors. It holds the chosen operator and trigger, requires each
 * subclass to produce its condition tokens, and offers a lookup that finds a value's display pair
 * in a list.
 */
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Client.ActionTriggers
{
    abstract class ConditionViewModelBase : ViewModelBase
    {
        private Tuple<OperatorBase, string> _selectedOperator;
        private Tuple<TriggerType, string> _selectedTrigger;

        public abstract List<ConditionToken> GetConditions();

        public Tuple<OperatorBase, string> SelectedOperator
        {
            get { return this._selectedOperator; }
            set
            {
                SetProperty(ref _selectedOperator, value);
            }
        }

        /// <summary>
        /// Compares tuples by reference, so assigning a new but equal tuple still runs
        /// OnTriggerChanged. No property change notification is raised here.
        /// </summary>
        public Tuple<TriggerType, string> SelectedTrigger
        {
            get { return this._selectedTrigger; }
            set
            {
                if (_selectedTrigger != value)
                {
                    this._selectedTrigger = value;
                    this.OnTriggerChanged();
                }
            }
        }
        protected virtual void OnTriggerChanged()
        {
        }

        /// <summary>
        /// Returns the first pair whose Item1 Equals the given value, or null when none matches.
        /// </summary>
        public static Tuple<T, string> GetTupleFromList<T>(T item, List<Tuple<T, string>> list) where T : System.IComparable
        {
            var fTuple = list.FirstOrDefault(i => i.Item1.Equals(item));
            return (fTuple);
        }
    }
}
