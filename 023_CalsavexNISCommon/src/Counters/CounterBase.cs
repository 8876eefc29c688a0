/*
 * Counters hold an Id, a display Name, a Value of the same type T, and a collection of attached
 * variable ids; Counter fixes T to long. Every constructor chains to the parameterless one, so
 * VariableIds is never null, and the constructors that take a variable id pass it through
 * AddVariable, which drops negatives and repeats. Equality checks Id, Name, Value and then the
 * variable ids in order. The hash uses only the first three, so counters that are equal also hash
 * alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Calsavex.NIS.Common.Entities;

namespace Calsavex.NIS.Common.Counters
{
    /// <summary>
    /// Счетчик
    /// </summary>
    [Serializable]
    public class Counter : CounterBase<long>
    {
        public Counter(long id, long variableId) : base(id, variableId)
        { }

        public Counter(long id, string name, long value) : base(id, name, value)
        { }

        public Counter(long id, string name, long value, long variableId) : base(id, name, value, variableId)
        { }
    }

    /// <summary>
    /// Базовый класс счетчика
    /// </summary>
    /// <typeparam name="T">Тип внутреннего значения счетчика</typeparam>
    [Serializable]
    public abstract class CounterBase<T> : ICounter<T>
    {
        /// <summary>
        /// Creates the list that the other constructors rely on by chaining to this().
        /// </summary>
        public CounterBase()
        {
            this.VariableIds = new List<long>();
        }

        /// <summary>
        /// Used when only the variable is known: Name becomes the translated "Unknown" text and
        /// Value is default(T), for example 0 for Counter. A negative variableId leaves VariableIds
        /// empty.
        /// </summary>
        public CounterBase(T id, long variableId) : this()
        {
            this.Id = id;
            this.AddVariable(variableId);
            this.Name = Translation.dictionary.Instance["Unknown"];
            this.Value = default(T);
        }

        public CounterBase(T id, string name, T value) : this()
        {
            this.Id = id;
            this.Name = name;
            this.Value = value;
        }

        public CounterBase(T id, string name, T value, long variableId) : this()
        {
            this.Id = id;
            this.Name = name;
            this.Value = value;

            this.AddVariable(variableId);
        }

        public T Id { get; set; }

        public ICollection<long> VariableIds { get; }

        public string Name { get; set; }

        public T Value { get; set; }

        public override string ToString()
        {
            return this.Name;
        }

        public override int GetHashCode()
        {
            // VariableIds is left out of the hash; because Equals first requires equal Id, Name
            // and Value, equal counters still produce equal hashes.
            return this.Id.GetHashCode() ^ this.Name.GetHashCode() ^ this.Value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            CounterBase<T> counter = obj as CounterBase<T>;
            if (counter != null)
            {
                if (this.Id.Equals(counter.Id) && this.Name == counter.Name)
                {
                    if (this.Value.Equals(counter.Value))
                    {
                        // SequenceEqual depends on order: ids {1, 2} against {2, 1} make the
                        // counters unequal even though they hold the same variables.
                        return this.VariableIds.SequenceEqual(counter.VariableIds);
                    }
                }
            }
            return false;
        }

        public void AddVariable(long id)
        {
            // Negative ids are ignored and an id already present is not added again, so calling
            // AddVariable(5) twice leaves one entry.
            if (id >= 0)
            {
                if (!this.VariableIds.Any(vId => vId == id)) this.VariableIds.Add(id);
            }
        }

        public long[] CloneVariables()
        {
			// Returns a new array, so callers can change it without touching VariableIds; the
			// order follows the collection's enumeration.
			var variables = new long[this.VariableIds.Count];
            this.VariableIds.CopyTo(variables, 0);
            return variables;
        }
    }
}
