/*
 * Stores a set of small enum or integer values as one boolean flag per value, from zero to size
 * minus one. Set fills the flags from T values, Get turns the set flags back into T, and both Set
 * and the indexer raise change notifications.
 */
using System;
using System.Linq;

namespace Seldelor.Utilities.Bindable
{
    public class BindableArray<T> : BindableBase
    {
        private Boolean[] Array { get; }
        private Type Type { get; }

        public BindableArray(Int32 size)
        {
            Array = new Boolean[size];
            Type = typeof(T);
            // Checked after the array is allocated. Enums qualify only through their base type,
            // and integers only as Int16, Int32, Int64 or Byte.
            if (Type.BaseType != typeof(Enum) && !IsInteger(Type))
            {
                throw new TypeLoadException("T must be type of Enum or Integer");
            }
        }

        private static Boolean IsInteger(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Byte:
                    return true;
                default:
                    return false;
            }
        }

        public T[] Get()
        {
            var getResult = new Func<Int32, T>(i => (T) Convert.ChangeType(i, Type));
            if (Type.BaseType == typeof(Enum))
            {
                getResult = i => (T) Enum.ToObject(Type, i);
            }

            return Array.Select((item, index) => new {result = getResult(index), value = item})
                .Where(x => x.value).Select(x => x.result).ToArray();
        }

        public void Set(T[] array)
        {
            for (Int32 index = 0; index < Array.Length; index++)
            {
                // Values outside 0 to size minus one are dropped: with size 4, Set([1, 3, 7]) sets
                // flags 1 and 3 only, and Get then returns 1 and 3.
                Array[index] = array.Select(x => Convert.ChangeType(x, TypeCode.Int32)).Contains(index);
            }

            OnPropertyChanged("Set");
        }

        public Boolean this[Int32 index]
        {
            get { return Array[index]; }
            set
            {
                Array[index] = value;
                OnPropertyChanged("Item");
            }
        }

        /// <summary>
        /// Also true when size is zero.
        /// </summary>
        public Boolean IsEmpty => Array.All(x => !x);
    }
}
