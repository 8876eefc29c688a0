/*
 * Builds lists that pair each value of an enum type with translated display text looked up through
 * Globalizator.Save.translation. Each lookup key is the enum's full type name and member name,
 * such as "System.DayOfWeek.Monday". EnumTranslation is the typed form; ElementCollection with
 * MyPair is an untyped IList form marked obsolete. BoolDictionary, True and False give display
 * text for boolean values, and True and False translate their text once per type and share it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quasaren.Common.Base.Translates
{
    public static class TranslateEnum
    {
        /// <summary>
        /// The instance is discarded, so the only effect is the translation lookups its constructor
        /// makes for every member of T.
        /// </summary>
        public static void AddToDictionary<T>()
        {
            new EnumTranslation<T>();
        }
    }
    /// <summary>
    /// One EnumItemBox per enum member, in the order Enum.GetValues returns them.
    /// </summary>
    public class EnumTranslation<T> : List<EnumItemBox<T>>
    {
        public EnumTranslation()
        {
            Type type = typeof(T);
            Set(type);
        }
        
        private void Set(Type et)
        {
            // T must be an enum type, or Enum.GetValues throws ArgumentException.
            var a = Enum.GetValues(et);
            a.Cast<T>().ToList().ForEach(x =>
            {
                var b = new EnumItemBox<T>();
                b.Item = x;
                // The box's current Translation is passed as the fallback text for the lookup.
                b.Translation = Globalizator.Save.translation.GetText(
                    string.Format("{0}.{1}", et.FullName, x),
                    b.Translation, true);
                Add(b);
            });
        }

        public T GetEnumItem(object obj)
        {
            // Whether a box matches obj is decided by EnumItemBox's Equals. With no match,
            // default(T) is returned, which for an enum is the value 0 whether or not a member has
            // that value.
            var item = this.FirstOrDefault(x => x.Equals(obj));
            if (item!=null)
                return item.Item;
            return default(T);
        }

        /// <summary>
        /// Results follow the enum's order, not the order of items, and a value listed twice in
        /// items still yields one box.
        /// </summary>
        public List<EnumItemBox<T>> GetEnumBoxItems(List<T> items)
        {
            return this.Where(x => items.Contains(x.Item)).ToList();
        }

        /// <summary>
        /// Returns the first box whose Item equals item, or null when none does.
        /// </summary>
        public EnumItemBox<T> GetEnumBoxItem(T item)
        {
            return this.Where(x => x.Item.Equals(item)).FirstOrDefault();
        }
    }

    /// <summary>
    /// Display text for one boolean state, taken from a caller-supplied map of true and false to
    /// text.
    /// </summary>
    public class BoolDictionary
    {
        IDictionary<bool, string> dictionary;
        bool state = false;

        public BoolDictionary(bool _state, IDictionary<bool, string> _dictionary)
        {
            state = _state;
            dictionary = _dictionary;
        }

        public override string ToString()
        {
            // The map must hold an entry for the current state; with a Dictionary, a missing key
            // throws KeyNotFoundException.
            return dictionary[state];
        }
    }
    /// <summary>
    /// Untyped IList of MyPair&lt;T&gt; entries, one per enum member, each holding its translated
    /// text.
    /// </summary>
    [Obsolete("Użyj EnumTranslation")]
    public class ElementCollection<T> : System.Collections.IList
    {
        System.Collections.Generic.List<object> list;

        [Obsolete("Użyj EnumTranslation")]
        public ElementCollection(Type EnumType)
        {
            list = new System.Collections.Generic.List<object>();
            Set(EnumType);
        }

        [Obsolete("Użyj EnumTranslation")]
        public ElementCollection()
            : this(typeof(T))
        {
        }

        public int Add(object value)
        {
            list.Add(value);
            return 0;
        }

        public void Clear()
        {
            list.Clear();
        }

        public bool Contains(object value)
        {
            return list.Contains(value);
        }

        public int IndexOf(object value)
        {
            return list.IndexOf(value);
        }

        public void Insert(int index, object value)
        {
            list.Insert(index, value);
        }

        public bool IsFixedSize
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public bool IsReadOnly
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public void Remove(object value)
        {
            list.Remove(value);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public object this[int index]
        {
            get
            {
                // Reading requires the stored element to be a MyPair<T>, so an object added
                // through Add that is not one throws InvalidCastException here.
                return (MyPair<T>)list[index];
            }
            set
            {
                list[index] = value;
            }
        }

        private void Set(Type EnumType)
        {
            Array myEnumMemberValues = Enum.GetValues(EnumType);
            // This replaces the list the constructor created, so the collection always starts with
            // only the enum's pairs.
            list = new System.Collections.Generic.List<object>();
            System.Collections.IEnumerator myEnumerator = myEnumMemberValues.GetEnumerator();

            while (myEnumerator.MoveNext())
            {
                MyPair<T> p = new MyPair<T>();
                p.Obj = (T)myEnumerator.Current;
                // At this point text_ToString holds the member's own name, since setting Obj
                // filled it, so the lookup falls back to that name. For DayOfWeek.Monday, the key
                // is "System.DayOfWeek.Monday" and the fallback is "Monday".
                p.text_ToString = Globalizator.Save.translation.GetText(EnumType.FullName + "." + myEnumerator.Current,
                    p.text_ToString, true);
                list.Add(p);
            }
        }

        public T GetItem(object obj)
        {
            System.Collections.IEnumerator myEnumerator = list.GetEnumerator();

            while (myEnumerator.MoveNext())
            {
                MyPair<T> current = (MyPair<T>)myEnumerator.Current;
                // MyPair does not override Equals, so this is reference equality: obj must be the
                // very pair stored in the list, for example an item selected from a list bound to
                // this collection.
                if (current.Equals(obj))
                {
                    return current.Obj;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Returns the matching pairs in the collection's order.
        /// </summary>
        public List<object> GetItems(List<T> items)
            {
            return list.Where(x => items.Contains(((MyPair<T>)x).Obj)).ToList();
        }

        /// <summary>
        /// Returns the pair whose Obj equals obj, or null.
        /// </summary>
        public object GetTranslateItem(T obj)
        {
            System.Collections.IEnumerator myEnumerator = list.GetEnumerator();

            while (myEnumerator.MoveNext())
            {
                MyPair<T> current = (MyPair<T>)myEnumerator.Current;
                if (current.Obj.Equals(obj))
                {
                    return current;
                }
            }
            return null;
        }

        public void CopyTo(Array array, int index)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsSynchronized
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public object SyncRoot
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    /// <summary>
    /// Value paired with the text its ToString shows.
    /// </summary>
    public class MyPair<T>
    {
        T obj;
        public string text_ToString;

        public T Obj
        {
            get { return obj; }
            set
            {
                obj = value;
                // Setting a non-null value overwrites text_ToString with the value's own ToString,
                // so any translation must be assigned after Obj.
                if (obj != null)
                {
                    text_ToString = obj.ToString();
                }
            }
        }

        public override string ToString()
        {
            return text_ToString;
        }

    }

    /// <summary>
    /// Base for boolean display objects; Value is false unless a subclass overrides it.
    /// </summary>
    public class TrueFalse
    {
        public virtual bool Value
        {
            get
            {
                return false;
            }
        }
    }

    public class True : TrueFalse
    {
        /// <summary>
        /// The flag and text are static, so the translated text is looked up once and shared by
        /// all instances.
        /// </summary>
        static bool isTranslate;
        static string text_TrueText = Quasaren.Common.Static.StaticTexts.text_Yes;

        public True()
        {
            // The first instance translates the key "System.Boolean.True", falling back to the
            // text_Yes default. Later instances reuse the stored result.
            if (!isTranslate)
            {
                text_TrueText = Globalizator.Save.translation.GetText(typeof(bool).FullName + ".True", text_TrueText, true);
                isTranslate = true;
            }
        }

        public override bool Value
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// ToString is an instance method, so a constructor has always run before it, and the text
        /// returned is the translated one.
        /// </summary>
        public override string ToString()
        {
            return text_TrueText;
        }
    }

    public class False : TrueFalse
    {
        /// <summary>
        /// The flag and text are static, so the translated text is looked up once and shared by
        /// all instances.
        /// </summary>
        static bool isTranslate;
        static string text_FalseText = Quasaren.Common.Static.StaticTexts.text_No;

        public False()
        {
            // Same one-time lookup as True, with the key "System.Boolean.False" and the text_No
            // default.
            if (!isTranslate)
            {
                text_FalseText = Globalizator.Save.translation.GetText(typeof(bool).FullName + ".False", text_FalseText, true);
                isTranslate = true;
            }
        }

        public override bool Value
        {
            get
            {
                return false;
            }
        }
        public override string ToString()
        {
            return text_FalseText;
        }
    }
}
