/*
 * Wraps an item so list controls show its ToString text. Setting a null item keeps the previous
 * Translation, and Translation can only be set from inside the assembly.
 */
namespace Quasaren.Common.Base.Translates
{
    public class EnumItemBox<T>
    {
        private T item;

        public T Item
        {
            get { return item; }
            set
            {
                item = value;
                if (item != null)
                {
                    Translation = item.ToString();
                }
            }
        }

        public string Translation { get; internal set; }

        public override string ToString() => Translation;
    }
}
